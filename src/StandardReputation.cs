/*
 * Serializable rows pairing reputation and satisfaction values with lower and upper thresholds and
 * a conversation block for each side, gathered in a list asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 調理による悪評/好評データ
    /// </summary>
    [System.Serializable]
    public class StandardReputation
    {
        public int no;                                  // 発生起点
        public float mainQuestProgress;                 // メインストーリー進行度

        public float reputation;                        // 悪評値
        public float minReputation;                     // 悪評閾値[下限値]
        public float maxReputation;                     // 悪評閾値[上限値]

        public float satisfaction;                      // 満足値(好評値)
        public float minSatisfaction;                   // 満足閾値[下限値]
        public float maxSatisfaction;                   // 満足閾値[上限値]

        public string badReputationConversation;        // 悪評会話ブロック
        public string goodReputationConversation;       // 好評会話ブロック

        public string badSatisfactionConversation;      // 低満足会話ブロック
        public string goodSatisfactionConversation;     // 高満足会話ブロック
    }

    /// <summary>
    /// 調理による悪評/好評データリストのScriptableObject
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/Data/List/StandardReputationList")]
    public class StandardReputationList : ScriptableObject
    {
        /// <summary>
        /// Initialised empty so a newly created asset starts with an empty list rather than null.
        /// </summary>
        public List<StandardReputation> list = new List<StandardReputation>();
    }
}
