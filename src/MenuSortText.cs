/*
 * Shows the current sort order as a localized label and steps through a serialized list of sort
 * types, wrapping at both ends. The label ID is picked by the SortType's integer value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuSortText : MonoBehaviour
    {
        [SerializeField] private LocalizedTextReference textReference;

        /// <summary>
        /// Indexed by (int)SortType, so its order must follow the enum; entry 7, which ID maps to,
        /// shows the rank label.
        /// </summary>
        private readonly string[] sortID =
        {
            "MenuSort_Name",               // 名前
            "MenuSort_Type",               // 種類
            "MenuSort_Rank",               // ランク
            "MenuSort_Count",              // 個数
            "MenuSort_New",                // 新しい順
            "MenuSort_Old",                // 古い順
            "MenuSort_OrderCount",         // 配達数
            "MenuSort_Rank",               // ランク
            "MenuSort_RecipePiece",        // レシピのカケラの数

        };

        [SerializeField] private Text sortText;
        [SerializeField] private SortType[] sortOrder;
        /// <summary>
        /// Index into sortOrder; it starts at 0, the first configured type.
        /// </summary>
        private int currentIndex;

        public enum SortType
        {
            None = -1,

            Name,
            Type,
            Rank,
            Count,

            New,
            Old,
            OrderCount, // 配達数
            ID,
            piece,
        }

        public SortType CurrentType
        {
            get { return sortOrder[currentIndex]; }
        }

        public void SetType(SortType type)
        {
            // If the type is not in sortOrder, the index and label stay unchanged.
            for (var i = 0; i < sortOrder.Length; ++i)
            {
                if (sortOrder[i] == type)
                {
                    currentIndex = i;
                    SetSortText();
                    break;
                }
            }
        }

        public void SetNext(int sign)
        {
            currentIndex += sign;
            var maxIndex = sortOrder.Length;
            // Adding the length before the modulo wraps negative steps: with 4 entries at index 0,
            // sign -1 gives 3.
            currentIndex = (currentIndex + maxIndex) % maxIndex; // for Negative
            SetSortText();
        }

        private void SetSortText()
        {
            var type = sortOrder[currentIndex];
            // None is -1 and has no label entry, so sortOrder must not contain it.
            var index = (int)type;
            textReference.TextID = sortID[index];
            var text = LocalizedTextRepository.Find(textReference);
            sortText.text = text;
        }
    }
}
