/*
 * Recipe holds the data for one dish: cooking attributes, up to four foodstuff slots, the serving
 * prefab, icons, and a sort name cached on first use. RecipeAndFragment pairs a recipe with a
 * fragment number; QuestTask uses it for the recipes presented after a task.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 料理一つに対して、レシピデータを一つ生成する
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Recipe")]
    public class Recipe : ImportableObjectBase
    {
        public int hiddenFlavorRequirementChefCookedCount = 100;    //!< 隠し味に必要なシェフ作成料理回数
        public int rank;            //!< レシピ基本ランク
        public bool cookable;       //!< レシピを作ることが出来るかどうか

        [ImportableObjectReference]
        public CookingMethod cookingMethod; 	// 調理法
        [ImportableObjectReference]
        public DishCategory dishCategory;       // 料理のカテゴリ
        [ImportableObjectReference]
        public DishTemperature dishTemperature; // 料理の温度カテゴリ
        [ImportableObjectReference]
        public Plate plate; 				// お手軽料理用の皿

        [ImportableObjectReference]
        public DishType dishType; 			// 配膳場で調理された料理の容器
        [ImportableObjectReference]
        public DishColor dishColor; 		// 盛り付けられた料理の色
        
        public int changeDragonPhase; 		// 料理に仕込まれるドラゴンの変化進捗具合, 1-3

        /// <summary>
        /// The array starts with four entries, matching the four-foodstuff limit.
        /// </summary>
        public FoodstuffSlot[] slots = new FoodstuffSlot[4]; 	// レシピ一つに対して、食材は最大4個入力することが出来る

        public GameObject dishPrefab; 		// 配膳場用の料理プレハブ

        [SpritePreview(64f, 64f)]
        public Sprite icon; 				// アイコン

        [SpritePreview(64f, 64f)]
        public Sprite dishIcon; 			// アイコン

        [SpritePreview(96f, 96f)]
        public Sprite dishThumbnail;        //!< 配膳場の料理のサムネイル

        /// <summary>
        /// ソート用の名称を返す
        /// </summary>
        /// このメソッドは名称の言語取得が遅い為にCookRecipesGridのソートで利用する
        public string GetSortName()
        {
            // An empty sortName means it has not been computed yet. Once set, it is reused on
            // later calls, and an empty lookup result is tried again next time.
            if(string.IsNullOrEmpty( sortName))
            {
                //　日本語で、かつソート名称TextPathが設定されている場合
                if (LocaleRepository.Language == "ja" && sortTextPath != null)
                {
                    // The shared textReference is pointed at the sort path with the name's own
                    // TextID, so Japanese sorting uses a separate text for the same entry.
                    textReference.TextPath = sortTextPath;
					textReference.TextID = localizedName.TextID;
                    sortName = LocalizedTextRepository.Find(textReference);
                }
                else
                {
                    sortName = GetLocalizedName();
                }
            }
            return sortName;
        }

        public LocalizedTextPath sortTextPath;
        LocalizedTextReference textReference = new LocalizedTextReference();
        string sortName = String.Empty;
    }

    /// <summary>
    /// レシピに対して欠片の組み合わせを保存しておく用のデータ
    /// </summary>
    [Serializable]
    public class RecipeAndFragment
    {
        [ImportableObjectReference]
        public Recipe recipe;  //!< このレシピ
        /// <summary>
        /// Fragment number of the recipe above.
        /// </summary>
        public int fragmentNo; //!< 欠片の番号
    }
}
