/*
 * Asset list of QuestNpc entries that QuestNpcSpawner walks when spawning and despawning.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/QuestNpcList")]
    public class QuestNpcList : ImportableObjectList<QuestNpc>
    {
    }
}
