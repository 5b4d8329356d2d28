/*
 * Asset describing a quest NPC: its character, its spawn point and state, and the main-quest
 * progress span in which it exists. It also remembers its live QuestNpcEntity, which
 * QuestNpcSpawner sets and clears.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/QuestNpc")]
    public class QuestNpc : ImportableObjectBase
    {
        [ImportableObjectReference]
        public Character character;
        public NpcNavigationPoint position;
        public int overProgress;
        public int underProgress;
        public NpcState state;
        public GameObject uniqueNpcPrefab;

        public GameObject modelPrefab;

        QuestNpcEntity entity;

        public void SetEntity(QuestNpcEntity npcEntity)
        {
            entity = npcEntity;
        }
        public QuestNpcEntity GetEntity()
        {
            return entity;
        }

        public bool InActiveSpan(int progress)
        {
            bool ret = false;
            // The span is half-open: with overProgress 3 and underProgress 5, progress 3 and 4 are
            // active and 5 is not.
            if(overProgress <= progress && progress < underProgress)
            {
                ret = true;
            }
            return ret;
        }
    }
}
