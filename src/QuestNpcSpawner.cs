/*
 * Spawns and removes quest NPCs as main-quest progress changes. SpawnQuestNpcs creates each listed
 * NPC whose span contains the current progress, that has no live entity, and whose character has
 * no object at NpcAI priority. DespawnQuestNpcs removes live NPCs outside their span, and
 * DespawnQuestNpcsAll removes every live one. Each spawned object gets a QuestNpcEntity that links
 * it back to its asset, and that link decides whether an NPC counts as spawned. Pooled NPCs come
 * from pool, while unique prefabs go under a root created in Start, which must run before they are
 * spawned.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class QuestNpcSpawner : SingletonMonoBehaviour<QuestNpcSpawner>
    {
        public QuestNpcList questNpcList;

        public NpcPool pool;

        GameObject uniqueNpcRoot;

        // Start is called before the first frame update
        void Start()
        {
            uniqueNpcRoot = new GameObject("UniqueNpcs");
            uniqueNpcRoot.transform.parent = this.gameObject.transform;
        }

        void OnDestroy()
        {
        }

        public void DespawnQuestNpcs()
        {
            // Progress is read once for the whole pass, and an NPC whose span still contains it is
            // kept.
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask.progress;

            foreach(var  questNpc in questNpcList.list)
            {
                if(questNpc == null)
                {
                    continue;
                }

                if (questNpc.GetEntity() == null)
                {
                    continue;
                }

                if (questNpc.InActiveSpan(progress))
                {
                    continue;
                }

                DespawnQuestNpc(questNpc);
            }
        }

        public void DespawnQuestNpcsAll()
        {

            foreach (var questNpc in questNpcList.list)
            {
                if (questNpc == null)
                {
                    continue;
                }

                if (questNpc.GetEntity() == null)
                {
                    continue;
                }

                DespawnQuestNpc(questNpc);
            }
        }


        public void SpawnQuestNpcs()
        {
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask.progress;

            foreach (var questNpc in questNpcList.list)
            {
                if (questNpc == null)
                {
                    continue;
                }

                if (!questNpc.InActiveSpan(progress))
                {
                    continue;
                }

                // Unity's object truth test treats a destroyed entity as absent.
                if (questNpc.GetEntity())
                {
                    continue;
                }

                // A character that already has an object at NpcAI priority is left alone and gets
                // no entity.
                if (questNpc.character != null)
                {
                    if (questNpc.character.GetGameObject() != null)
                    {
                        if (questNpc.character.ExistGameObject(ConversationActor.ActorPriority.NpcAI))
                        {
                            continue;
                        }
                    }
                }

                if (questNpc.uniqueNpcPrefab == null)
                {
                    // The default path takes an NPC from pool through CharacterNpcSpawnService,
                    // placed at the asset's navigation point and state.
                    var npcObject = CharacterNpcSpawnService.Spawn(pool, questNpc.character, questNpc.position, "QuestNpc", questNpc.state);

                    var entity = npcObject.AddComponent<QuestNpcEntity>();
                    entity.questNpc = questNpc;
                    questNpc.SetEntity(entity);
                }
                else
                {
                    // Unique prefabs are instantiated fresh under uniqueNpcRoot. modelPrefab, when
                    // set, replaces the Npc model; the pooled path ignores it.
                    var npcObject = GameObject.Instantiate(questNpc.uniqueNpcPrefab, uniqueNpcRoot.transform);

                    var npc = npcObject.GetComponent<Npc>();
                    if (npc != null)
                    {
                        if (questNpc.modelPrefab != null)
                        {
                            npc.ChangeModelObject(questNpc.modelPrefab);
                        }
                    }

                    var entity = npcObject.AddComponent<QuestNpcEntity>();
                    entity.questNpc = questNpc;
                    questNpc.SetEntity(entity);
                }
            }
        }

        void DespawnQuestNpc(QuestNpc questNpc)
        {
            var entity = questNpc.GetEntity();

            // Destroy takes effect at the end of the frame, so entity and its gameObject stay
            // usable for the lookups below. Clearing the asset link at once makes later passes
            // treat this NPC as gone.
            GameObject.Destroy(entity);
            questNpc.SetEntity(null);
            var conversationTrigger = entity.GetComponent<ConversationTrigger>();
            if(conversationTrigger != null)
            {
                conversationTrigger.DestroyConversationObject();
            }



            // Pooled NPCs go back through NpcSystem.Despawn, while unique ones have their whole
            // object destroyed.
            if (questNpc.uniqueNpcPrefab == null)
            {
                var npc = entity.gameObject.GetComponent<Npc>();
                NpcSystem.Despawn(npc, pool);

            }
            else
            {
                GameObject.Destroy(entity.gameObject);
                return;
            }

        }

    }

}
