/*
 * Describes one foodstuff slot: a slot type, an int requirementChefLevel and three optional
 * references (a specific foodstuff, a first-level or a second-level category). GetSummary goes by
 * slotType, while the name, icon and rank getters ignore slotType and use the first reference that
 * is set, checking foodstuff, then categoryFirst, then categorySecond.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 食材のスロット.
    /// </summary>
    [Serializable]
    public class FoodstuffSlot
    {
        /// <summary>使用可能な食材の種別プリセット.</summary>
        public enum SlotType
        {
            /// <summary>自由.</summary>
            Free,
            /// <summary>固定.<see cref="foodstuff"/>のみ.</summary>
            Fixed,
            /// <summary>種別１.<seealso cref="categoryFirst"/>.</summary>
            CategoryFirst,
            /// <summary>種別２.<seealso cref="categorySecond"/>.</summary>
            CategorySecond
        }

        /// <summary>スロットの種別.</summary>
        public SlotType slotType = SlotType.Free;

        // カフェレベルの解禁条件
        public int requirementChefLevel = 0;

        /// <summary>食材.</summary>
        public Foodstuff foodstuff;

        /// <summary>食材種類分け.種別１.</summary>
        public FoodstuffCategoryFirst categoryFirst;

        /// <summary>食材種類分け.種別２.</summary>
        public FoodstuffCategorySecond categorySecond;


        /// <summary>
        /// スロットが利用できる食材要約.
        /// </summary>
        /// <returns>概要テキスト</returns>
        public string GetSummary()
        {
            // Fixed, CategoryFirst and CategorySecond each read their matching field without a
            // null check, so that field must be set for the chosen type; an enum value outside the
            // four yields the fallback text.
            switch( slotType )
            {
                case SlotType.Free: {
                    return "自由";
                }
                case SlotType.Fixed: {
                    return "固定 " + foodstuff.GetLocalizedName();
                }
                case SlotType.CategoryFirst: {
                    return "種別１ " + categoryFirst.GetLocalizedName();
                }
                case SlotType.CategorySecond: {
                    return "種別２ " + categorySecond.GetLocalizedName();
                }
                default: {
                    return "未定";
                }
            }
        }

        /// <summary>local name.</summary>
        public string GetLocalizedName()
        {
            // Each reference is tested through its implicit bool conversion; when it is false the
            // next one in the order is tried, and with none set a fixed fallback name is returned.
            if ( foodstuff ) {
                return foodstuff.GetLocalizedName();
            }
            else if ( categoryFirst ) {
                return categoryFirst.GetLocalizedName();
            }
            else if ( categorySecond ) {
                return categorySecond.GetLocalizedName();
            }

            return "Unknown";
        }

        /// <summary>アイコンを取得.</summary>
        /// <returns>アイコン</returns>
        public Sprite GetIcon()
        {
            if ( foodstuff ) {
                // A fixed foodstuff shows its first-level category's icon, so that category must
                // be assigned on the foodstuff.
                return foodstuff.categoryFirst.icon;
            }
            else if ( categoryFirst ) {
                return categoryFirst.icon;
            }
            else if ( categorySecond ) {
                return categorySecond.icon;
            }

            return null;
        }

        /// <summary>強調アイコンを取得.</summary>
        /// <returns>強調アイコン</returns>
        public Sprite GetFlameIcon()
        {
            if ( foodstuff ) {
                return foodstuff.categoryFirst.flameIcon;
            }
            else if ( categoryFirst ) {
                return categoryFirst.flameIcon;
            }
            else if ( categorySecond ) {
                return categorySecond.flameIcon;
            }

            return null;
        }

        public int GetRank()
        {
            // Only a specific foodstuff carries a rank; category slots and empty slots report 0.
            if ( foodstuff ) {
                return foodstuff.rank;
            }

            return 0;
        }
    }
}
