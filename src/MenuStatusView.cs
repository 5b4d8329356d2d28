/*
 * Fills the status scene's display components once in Start: dragon name and manure count,
 * collection state, cafe work count, staff condition and reputation. After that, only the dragon's
 * health gauge is refreshed every frame.
 */
using UnityEngine;

namespace BRIMELIN
{
    // MenuStatusScene内のステータス表示関係をまとめるクラス
    public class MenuStatusView : MonoBehaviour
    {
        /// <summary>
        /// ドラゴン表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuDragonStatus dragonView;

        /// <summary>
        /// 図鑑状態表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuCollectionStatus collectionView;

        /// <summary>
        /// カフェ業務状態表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuCafeWorksCounter cafeWorkView;

        /// <summary>
        /// 店員業務状態表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuStaffWorksStatus staffsConditionView;

        /// <summary>
        /// 店舗状態表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuCafeStatus cafeView;

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Start()
        {
            dragonView.SetDragonName();
            dragonView.SetManureCount();
            collectionView.SetCollectionState();
            cafeWorkView.SetCafeWorksCount();
            // Called with no argument, so the staff condition comes from the number of staff in
            // trouble rather than from the works score.
            staffsConditionView.SetStaffCondition();
            float rankingValue = SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;
            cafeView.SetCafeReputation(rankingValue);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        void Update()
        {
            dragonView.UpdateHealthGauge();
        }
    }

}
