/*
 * Asset data for one NPC's presence: a main-progress range whose end defaults to int.MaxValue, an
 * active flag, and the character, start point, behaviour tree name and state used to place it.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// NPCの存在期間オブジェクト
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcExsitSpan")]
    public class NpcExistSpan : ImportableObjectBase
    {
        public int startProgress;
        public int endProgress = int.MaxValue;
        public bool active = true;
        public Character character;
        public NpcNavigationPoint startPoint;
        public string behaviorTreeName;
        public NpcState npcState;
    }
}
