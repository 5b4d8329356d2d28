using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Npcの活動区間リスト
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcExsitSpanList")]
    public class NpcExistSpanList : ImportableObjectList<NpcExistSpan> 
    {

    }
}
