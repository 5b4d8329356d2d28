/*
 * Shows a row of icons for the ingredient categories that the current cafe menu is not fully
 * stocked for. SetShortageIcons rebuilds everything on each call: it destroys the earlier icons
 * and clears the category map. It then lets RegisterStockLevel check each dish's ingredients and
 * hidden flavor, while Register keeps one level per first-level category, with Shortage taking
 * priority. Finally, one icon per category is instantiated under parent, spaced by interval.
 * LateUpdate moves that parent onto the navi2 anchor every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// メニュー画面余剰及び不足食材通知表示コンポーネント
    /// </summary>
    public class MenuShortageFoodView : MonoBehaviour
    {
        /// <summary>
        /// ナビのインターバル時間
        /// </summary>
        [SerializeField]
        private float interval = 64f;

        /// <summary>
        /// 食材通知アイコンのカテゴリーと余剰不足判定のディクショナリ
        /// </summary>
        private Dictionary<FoodstuffCategoryFirst, CookingService.StockLevel> dictionary = new Dictionary<FoodstuffCategoryFirst, CookingService.StockLevel>();

        /// <summary>
        /// 生成済みの食材通知アイコン
        /// </summary>
        private List<GameObject> createdIcons = new List<GameObject>();

        /// <summary>
        /// 食材通知アイコンの親オブジェクト
        /// </summary>
        [SerializeField]
        private Transform parent;

        /// <summary>
        /// 食材通知アイコンのプレハブ
        /// </summary>
        [SerializeField]
        private GameObject iconPrefab;

        /// <summary>
        /// 食材アイコン情報
        /// </summary>
        [SerializeField]
        private MenuTabIconInfoList iconInfo;

        /// <summary>
        /// 警告アイコン
        /// </summary>
        [SerializeField]
        private Sprite warningSprite;

        /// <summary>
        /// 余剰アイコン
        /// </summary>
        [SerializeField]
        private Sprite shortageSprite;

        /// <summary>
        /// フレームコンポーネント
        /// </summary>
        [SerializeField]
        private NaviFlameUI naviFlameUI;

        /// <summary>
        /// 食材ページキーコンポーネント
        /// </summary>
        [SerializeField]
        private MenuControllerKey menuContollerKey;

        /// <summary>
        /// ナビゲーションの座標位置にするオブジェクト
        /// </summary>
        [SerializeField]
        private RectTransform navi2;

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // Hands the key component to the navigation frame once at start; the frame is
            // optional.
            if(this.naviFlameUI != null)
            {
                this.naviFlameUI.SetNavi(this.menuContollerKey);
            }
        }

        /// <summary>
        /// LateUpdate処理
        /// </summary>
        private void LateUpdate()
        {
            if(this.navi2 != null)
            {
                // Running in LateUpdate means the row takes the anchor's position after all Update
                // calls of the frame have moved it.
                this.parent.position = this.navi2.transform.position;
            }
        }

        /// <summary>
        /// 食材通知アイコンの表示を更新する
        /// </summary>
        public void SetShortageIcons()
        {
            List<Dish> dishList = SingletonMonoBehaviour<CafeMenu>.Instance.CloneList();
            Vector3 localPosition = Vector3.zero;

            // Destroyed icons compare equal to null in Unity, so entries that are already gone are
            // skipped.
            foreach (GameObject oldIcon in this.createdIcons)
            {
                if (oldIcon != null)
                {
                    GameObject.Destroy(oldIcon);
                }
            }
            this.createdIcons.Clear();
            this.dictionary.Clear();

            foreach (Dish dish in dishList)
            {
                if (dish == null)
                {
                    continue;
                }

                // スタックレベルをディクショナリに登録
                this.RegisterStockLevel(dish);
            }

            // One icon is made for each category left in the map, whatever the number of dishes
            // that used it.
            foreach (FoodstuffCategoryFirst category in dictionary.Keys)
            {
                string textID = category.localizedName.TextID;
                Sprite typeSprite = this.iconInfo.GetIconInfo(textID).typeIcon;
                CookingService.StockLevel level = dictionary[category];
                // Shortage gets shortageSprite, and any other registered level gets warningSprite;
                // Enough never reaches the map.
                Sprite flameSprite = (level != CookingService.StockLevel.Shortage) ? this.warningSprite : this.shortageSprite;
                // Passing false for worldPositionStays makes the local position set below relative
                // to parent.
                GameObject icon = GameObject.Instantiate(this.iconPrefab, this.parent, false);
                this.createdIcons.Add(icon);

                icon.transform.localPosition = localPosition;

                MenuShortageIcon shortageIcon = icon.GetComponent<MenuShortageIcon>();
                shortageIcon.SetIcon(flameSprite, typeSprite);

                // With the default interval of 64, three categories sit at x = 0, 64 and 128.
                localPosition.x += this.interval;
            }
        }

        /// <summary>
        /// 食材の余剰不足判定をディクショナリに登録する
        /// </summary>
        /// <param name="dish">ゲーム上保持してるディッシュ情報</param>
        private void RegisterStockLevel(Dish dish)
        {
            ProducedFoodstuff[] foodstuffs = dish.UsedFoodstuffs;
            ProducedFoodstuff hiddenFlavor = dish.UsedHiddenFlavor;

            CookingService.StockLevel level = CookingService.StockLevel.Enough;
            // The array has one slot per ingredient plus a spare. Each checked ingredient is
            // written into its own slot after its check, so the check for ingredient i sees the
            // ones before it and the hidden flavor's check sees all of them. Skipped null
            // ingredients leave their slot null, and the spare slot is not filled here.
            var usedList = new ItemDataFoodstuff[foodstuffs.Length + 1];

            for(int i = 0; i < foodstuffs.Length; i++)
            {
                var foodstuff = foodstuffs[i];
                if(foodstuff == null || foodstuff.Foodstuff == null)
                {
                    continue;
                }

                // level is overwritten for each ingredient, and only results other than Enough are
                // passed on to Register.
                level = CookingService.GetLevelOfFoodStuffEnough(foodstuff, false, usedList);

                usedList[i] = new ItemDataFoodstuff(foodstuff, 1);

                // 充足しているなら登録しない
                if(level == CookingService.StockLevel.Enough)
                {
                    continue;
                }

                this.Register(foodstuff.Foodstuff.categoryFirst, level);
            }

            // A dish without a usable hidden flavor stops after its ingredients.
            if(hiddenFlavor == null || hiddenFlavor.Foodstuff == null)
            {
                return;
            }

            level = CookingService.GetLevelOfFoodStuffEnough(hiddenFlavor, false, usedList);

            // 充足しているなら登録しない
            if (level != CookingService.StockLevel.Enough)
            {
                FoodstuffCategoryFirst category = hiddenFlavor.Foodstuff.categoryFirst;
                this.Register(category, level);
            }
        }

        /// <summary>
        /// ディクショナリへ登録
        /// </summary>
        private void Register(FoodstuffCategoryFirst category, CookingService.StockLevel level)
        {
            // The first result for a category is stored as it is, and later results overwrite it
            // unless it is already Shortage. For example, a non-Shortage level followed by
            // Shortage gives Shortage, and a further non-Shortage result keeps it at Shortage.
            if (!dictionary.ContainsKey(category))
            {
                dictionary.Add(category, level);
            }
            else
            {
                CookingService.StockLevel stockLevel = dictionary[category];
                if(stockLevel != CookingService.StockLevel.Shortage)
                {
                    dictionary[category] = level;
                }
            }
        }
    }
}
