/*
 * Singleton that spawns the NPC prefabs at start and tells every registered NpcExistSpanEntity to
 * refresh its active state whenever main quest progress changes. Entities register themselves
 * through Add, leave through Remove and fetch their spans through GetSpans. Update does nothing
 * while a scene loads, while an event scene or conversation runs, or while a quest conversation is
 * open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// NPCの存在期間に合わせてNPCの有効、無効を切り替える
    /// </summary>
    public class NpcExistSpanActivator : SingletonMonoBehaviour<NpcExistSpanActivator> 
    {
        /// <summary>
        /// 存在期間のリスト
        /// </summary>
        public NpcExistSpanList list;

        /// <summary>
        /// Npcのプレハブリスト
        /// </summary>
        public List<GameObject> npcPrefabs;

        // 更新用リスト
        public List<NpcExistSpanEntity> entities = new List<NpcExistSpanEntity>();

        // 進行状況キャッシュ
        private int progressCash = -1;

        // シーン追加された場合にコールバッククラスに追加
        private bool addCallback = false;

        // 初期化
        protected void Start()
        {
            // Instantiated NPCs are parented under this child object of the activator.
            GameObject npc_objects = new GameObject("NpcObjects");
            npc_objects.transform.parent = this.gameObject.transform;

            foreach(GameObject prefab in npcPrefabs)
            {
                GameObject npc = GameObject.Instantiate(prefab, npc_objects.transform);
                var entity = npc.GetComponent<StaffEntity>();
                if(entity != null)
                {
                    // The condition found here is only checked for presence and logged when
                    // missing; it is not kept.
                    var staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(entity.staff);
                    if(staffCondition == null) { Debug.LogError("staffCondition == null"); }
                }
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        public void Add(NpcExistSpanEntity spanEntity)
        {
            // The existence check keeps an entity from being listed twice.
            if(!entities.Exists(x => x == spanEntity))
            {
                entities.Add(spanEntity);
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Remove(NpcExistSpanEntity spanEntity)
        {
            if(entities.Exists(x => x == spanEntity))
            {
                entities.Remove(spanEntity);
            }
        }

        public List<NpcExistSpan> GetSpans(Character character)
        {
            // FindAll builds a new list on each call, empty when no span matches the character.
            var spans = list.list.FindAll(x => x.character == character);
            return spans;
        }

        /// <summary>
        /// 変更があった場合のみ更新する
        /// </summary>
        protected void Update()
        {
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading || SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene) { return; }

            if (ConversationSequencer.InConversation) { return; }

            if (SingletonMonoBehaviour<QuestExecuter>.Instance.InQuestConversetion) { return; }

            // 進行状況を判定用クラスを参考に判定する。
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask.progress;
            // The cache starts at -1, so the first eligible frame refreshes. The early returns
            // come before the cache update, so a progress change made during a conversation is
            // still applied on the first frame after it.
            if (progressCash == progress)
            {
                return;
            }
            progressCash = progress;

            foreach(var entity in entities)
            {
                // Skips entries that Unity reports as destroyed.
                if(entity == null) { continue; }
                entity.Refresh();
            }
        }
    }
}
