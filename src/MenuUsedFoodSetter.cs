/*
 * Shows the ingredients used in a dish as a centred row of icon slots, each with the player's
 * owned count. SetInfo hides every slot and turns on those that have a foodstuff: slot i for
 * UsedFoodstuffs[i] and the last slot for the hidden flavour. It then centres the active slots and
 * fills in icons and counts. A null dish hides the whole object.
 */
using UnityEngine;
using YarnSpinnerForDND.Extentions;

namespace BRIMELIN
{
    public class MenuUsedFoodSetter : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private ItemListElement[] usedFoods;

        /// <summary>
        /// Horizontal spacing between active slots, in local units.
        /// </summary>
        [SerializeField]
        private float interval = 120.0f;

        public void SetInfo(Dish dish)
        {
            if (dish == null)
            {
                SetEnable(false);
                gameObject.SetActive(false);
                return;
            }

            // Activated before layout because AdjustFoodsPos skips slots whose isActiveAndEnabled
            // is false, which holds for every slot while this object is inactive.
            gameObject.SetActive(true);

            // 使用素材の数だけ表示する
            int length = VisibleEnableUsedFood(dish);

            // 数に応じて位置を整える
            AdjustFoodsPos(length);

            // 使用素材の情報を設定する
            SetDishInfo(dish);
        }

        public void SetEnable(bool isEnable)
        {
            // 削除する具材の表示を消す
            foreach (var food in usedFoods)
            {
                food.gameObject.SetActive(isEnable);
            }
        }

        private void SetDishInfo(Dish dish)
        {
            // 情報長さの取得
            for (int i = 0; i < usedFoods.Length; i++)
            {
                // The last slot always stands for the hidden flavour; every other slot i reads
                // UsedFoodstuffs[i].
                bool isHiddenFlavor = i == usedFoods.Length - 1;
                ProducedFoodstuff foodstuff = !isHiddenFlavor ? dish.UsedFoodstuffs[i] : dish.UsedHiddenFlavor;
                bool visibleNum = foodstuff != null && foodstuff.Foodstuff != null;
                Sprite icon = !visibleNum ? null : foodstuff.Foodstuff.icon;
                usedFoods[i].Image.sprite = icon;
                usedFoods[i].Image.enabled = true;
                // 所持数はこのウインドウが見えるときにしか必要ないため、ここで設定する
                if (visibleNum)
                {
                    ItemDataFoodstuff[] list = SingletonMonoBehaviour<ItemInventory>.Instance.PlayerFoodstuffList;

                    textReference.TextID = "CafeMenu_Header12";
                    string text = LocalizedTextRepository.Find(textReference);
                    // The owned count comes from the first inventory entry equal to this
                    // foodstuff, or 0 if there is none. The format receives 1 as its first value
                    // and the owned count as its second.
                    int count = 0;
                    foreach (var data in list)
                    {
                        if(data.ProducedFoodstuff.Equals(foodstuff))
                        {
                            count = data.Count;
                            break;
                        }
                    }
                    usedFoods[i].NumText.text = string.Format(text, 1, count);
                }
                // Count text is hidden for empty slots.
                usedFoods[i].NumText.enabled = visibleNum;
            }
        }

        private void AdjustFoodsPos(int foodCount)
        {
            if (foodCount == 0)
            {
                return;
            }

            // 数に応じて中心にずらす
            float posX = -(interval / 2 * (foodCount - 1));
            // posX starts at -(interval / 2 * (n - 1)) so the row centres on 0; with interval 120
            // and three active slots they go to -120, 0 and 120. Inactive slots don't advance
            // posX, so active slots close up with no gaps.
            for (int i = 0; i < usedFoods.Length; i++)
            {
                // 表示していないフレームはスキップ
                if (!usedFoods[i].isActiveAndEnabled)
                {
                    continue;
                }
                Vector3 src = usedFoods[i].transform.localPosition;
                src.x = posX;
                usedFoods[i].transform.localPosition = src;
                posX += interval;
            }

        }

        private int VisibleEnableUsedFood(Dish dish)
        {
            // ここで表示を消させる
            SetEnable(false);

            // 使用した素材は要素数が固定で一部が、未表示の場合がありそれを無視しての表示になる
            int length = 0;
            // Slot i stays off when UsedFoodstuffs[i] is empty, so the returned count is the
            // number of non-empty entries, plus one for a hidden flavour.
            var foods = dish.UsedFoodstuffs;
            for (int i = 0; i < foods.Length; i++)
            {
                if (foods[i] != null && foods[i].Foodstuff)
                {
                    usedFoods[i].gameObject.SetActive(true);
                    ++length;
                }
            }
            var flavor = dish.UsedHiddenFlavor;
            if (flavor != null && flavor.Foodstuff)
            {
                // The hidden flavour always uses the last slot.
                int index = usedFoods.Length - 1;
                usedFoods[index].gameObject.SetActive(true);
                ++length;
            }

            return length;
        }
    }
}
