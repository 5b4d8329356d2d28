/*
 * Fills a fixed set of recipe panels from one of the cafe reputation rankings when the object
 * starts. Start passes the serialized ranking type to SetRanking, which reads either the
 * order-count or the satisfaction array from CafeReputation and hands it to SetDish, which fills
 * the panels by position.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 各ページランキング表示コンポーネント
    /// </summary>
    public class MenuRecipeRanking : MonoBehaviour
    {
        /// <summary>
        /// 表示するレシピのランキングタイプ
        /// </summary>
        public enum Ranking
        {
            OrderCount,
            Satisfaction
        }

        /// <summary>
        /// 表示するレシピの情報->ランキング
        /// </summary>
        [SerializeField]
        private Ranking rankingType;

        /// <summary>
        /// 表示するレシピ情報のパネルオブジェクト群
        /// </summary>
        [SerializeField]
        private CafeMenuRecipeDetail[] contents;

        /// <summary>
        /// スタート処理
        /// </summary>
        private void Start()
        {
            SetRanking(rankingType);
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="type">表示するランキングタイプ</param>
        private void SetRanking(Ranking type)
        {
            // Any value other than the two listed cases leaves the panels untouched.
            switch (type)
            {
                case Ranking.OrderCount:
                    Dish[] orderDishList = SingletonMonoBehaviour<CafeReputation>.Instance.OrderRanking;
                    SetDish(orderDishList);
                    break;
                case Ranking.Satisfaction:
                    Dish[] satiDishList = SingletonMonoBehaviour<CafeReputation>.Instance.SatisfactionRanking;
                    SetDish(satiDishList);
                    break;
            }
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="dishArray">表示するディッシュ群</param>
        private void SetDish(Dish[] dishArray)
        {
            // Panel i shows dish i, so contents must have at least as many entries as the ranking
            // array.
            for (int i = 0; i < dishArray.Length; i++)
            {
                Dish dish = dishArray[i];

                // An empty slot, or a dish without a recipe, hides the panel's parent object
                // rather than the panel itself; a later call with a valid dish shows it again.
                if(dish == null || dish.Recipe == null)
                {
                    contents[i].transform.parent.gameObject.SetActive(false);
                    continue;
                }

                contents[i].SetRecipeInfo(dish);
                contents[i].transform.parent.gameObject.SetActive(true);
            }
        }
    }
}
