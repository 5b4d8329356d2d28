using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/CustomerType")]
    public class CustomerType : ImportableObjectBase
    {
        /// <summary>
        /// お客さんの抽選対象にするかどうか.
        /// </summary>
        public bool spawnable = false;
        /// <summary>
        /// お客さんを抽選対象にするために必要な評判の割合(現在.
        /// </summary>
        /// <remarks>
        /// 現在評判/最大評判で計算される割合
        /// </remarks>
        public float spawnRequirementReputationRate = 0;
        /// <summary>
        /// お客さんの満足度ボーナス.
        /// </summary>
        /// <remarks>
        /// スタッフ当日満足度好感度とこの値をかけたものが満足度に加算される.
        /// </remarks>
        public float satisfactionBonusRate = 1;
        /// <summary>
        /// 挽回軽減を受けるかどうか.
        /// </summary>
        public bool continuationSatisfaction = true;
    }
}
