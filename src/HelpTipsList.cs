using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// help用Tipsのリスト.
    /// </summary>
    [CreateAssetMenu( menuName = "BRIMELIN/Data/Lists/HelpTipsList" )]
    public class HelpTipsList : ImportableObjectList<HelpTips>
    {
    }
}
