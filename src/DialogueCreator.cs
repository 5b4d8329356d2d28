/*
 * Instantiates a dialogue under parent, using the element's own prefab or the default prefab when
 * the element has none, and hands it to the DialogueManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class DialogueCreator : MonoBehaviour
    {
        [SerializeField]
        private Transform parent;

		[SerializeField]
		private GameObject dialoguePrefab;

		public void CreateDialogue(DialogueElement element, DialogueManager.DialogType type)
        {
            GameObject prefab = element.Prefab;
            if (prefab == null)
            {
                prefab = dialoguePrefab;
			}

			GameObject dialogGameobject = Instantiate(prefab, parent, false) as GameObject;
            DialogueBase dialogBase = dialogGameobject.GetComponent<DialogueBase>();
            // Type and element are assigned right after Instantiate, before the new object's Start
            // runs and reads them. A prefab without a DialogueBase is still created, but it is
            // neither configured nor registered.
            if (dialogBase)
            {
                dialogBase.DialogueType = type;
                dialogBase.DialogueElement = element;
                SingletonMonoBehaviour<DialogueManager>.Instance.RegisterDialogue(dialogBase);
            }
        }
    }
}
