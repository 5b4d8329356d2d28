using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Asset for one evaluation rank: an inclusive score range, whether reaching it counts as
    /// complete, the paths of its eating, after-eating and chef menu conversation blocks, and its
    /// icon.
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Evaluation")]
    public class Evaluation : ImportableObjectBase
    {
        //-------------------------------------------------
        // Editor settings.
        //-------------------------------------------------
        // 評価しきい値下限.
        public int lower;

        // 評価しきい値上限.
		public int upper;

        // このランクをコンプリートとするか.
        public bool good;

        // 食事シーンの会話ブロックのパス.
        public string eatingConversationBlock;

        // 食後の会話ブロックのパス.
        public string afterEatingConversationBlock;

        // シェフメニュー評価会話ブロックのパス.
        public string chefMenuConversationBlock;

        // 評価アイコン.
        [SpritePreview(64, 64)]
        public Sprite icon;


        //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        public bool InRange(int evaluationValue)
        {
            // Both ends count, so lower 10 and upper 20 accept 10 and 20 but not 21; a lower value
            // above upper matches nothing.
            return lower <= evaluationValue && evaluationValue <= upper ? true : false;
        }
    }
}
