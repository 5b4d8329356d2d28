/*
 * Shows one memo text, either a given string as is or a localized text found by ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// <para>１文字しか出ないメモの項目です 変更があった場合には WordMemoViewer を参照してください</para>
    /// <para>かまどメニュー | NEW/ポイント表示 | ギルドレベル(見出し) </para>
    /// </summary>
    public class MenuSingleWordMemo : MonoBehaviour
    {
        [SerializeField] private LocalizedTextReference textReference;
        [SerializeField] private Text singleWordText;

        public void SetMemoContext(string context)
        {
            singleWordText.text = context;
        }

        public void SetMemo(string recipeID)
        {
            // The serialized reference is pointed at a new ID on each call, so only the last ID is
            // kept.
            textReference.TextID = recipeID;
            var text = LocalizedTextRepository.Find(textReference);
            singleWordText.text = text;
        }

    }
}
