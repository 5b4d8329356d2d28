/*
 * Guide data attached to a field action: a localized text reference and a screen offset for the
 * prompt. It is active while the sibling FieldAction is active and not running. ChangeGuide
 * rewrites the text ID on the referenced object in place, which FieldActionFishing uses to switch
 * prompts.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 決められたアクションに明示するガイド管理.
    /// </summary>
    public class FieldActionGuide : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private Vector2 offset = new Vector2(0, 100);

        private FieldAction action;

        /// <summary>
        /// Reads the FieldAction fetched in Start, so it depends on Start having run.
        /// </summary>
        public bool IsActive { get { return action.IsActive && !action.IsRunning; } }

        public Vector2 Offset { get { return offset; } }

        public LocalizedTextReference TextReference { get { return textReference; } }

        private void Start()
        {
            action = GetComponent<FieldAction>();
        }

        /// <summary>
        /// ガイドの文言を差し替える.
        /// </summary>
        /// <param name="textID"></param>
        public void ChangeGuide(string textID)
        {
            textReference.TextID = textID;
        }
    }
}
