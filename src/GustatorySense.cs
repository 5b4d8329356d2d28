using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 味覚.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/GustatorySense" )]
    public class GustatorySense : ImportableObjectBase
    {
        /// <summary>会話シナリオ対象のブロック名.</summary>
        public string conversationBlockName;
    }
}
