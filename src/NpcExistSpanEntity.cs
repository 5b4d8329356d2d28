/*
 * Per-NPC component that picks, from its character's spans, the one whose progress range contains
 * the main quest's current progress. Init must run first to load the spans and register with the
 * activator, which later calls Refresh to show or hide the object. OnResetNpc applies the span's
 * start point and behaviour tree and remembers the span. NeedReset reports when the current span
 * differs from that remembered one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Npc活動区間を持つエンティティクラス
    /// </summary>
    public class NpcExistSpanEntity : MonoBehaviour
    {
        /// <summary>
        /// Npcの活動区間のリスト
        /// </summary>
        public List<NpcExistSpan> spans;

        // 現在のスパン
        private NpcExistSpan currentSpan;
        
        // 参照
        private Npc npc;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // The object needs a ConversationActor, whose character selects the spans.
            npc = this.gameObject.GetComponent<Npc>();
            var actor = this.gameObject.GetComponent<ConversationActor>();
            spans = SingletonMonoBehaviour<NpcExistSpanActivator>.Instance.GetSpans(actor.character);

            SingletonMonoBehaviour<NpcExistSpanActivator>.Instance.Add(this);
        }

        /// <summary>
        /// 削除時
        /// </summary>
        private void OnDestroy()
        {
            // When no activator instance exists there is nothing to unregister from.
            if (!SingletonMonoBehaviour<NpcExistSpanActivator>.CheckInstance) { return; }

            SingletonMonoBehaviour<NpcExistSpanActivator>.Instance.Remove(this);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Refresh()
        {
            // 進捗に対応するスパンを検索
            var span = FindSpan();

            // Refresh can run before Init has cached the Npc, so it is looked up here.
            if(npc == null)
            {
                npc = this.gameObject.GetComponent<Npc>();
                if(npc == null) { return; }
            }

            bool activeNextValue = false;
            // Before the NPC's scene has started nothing changes; afterwards, no matching span
            // means the object is hidden.
            if(npc.SceneStarted)
            {
                // スパンがnullの場合は無効にする
                if(span != null)
                {
                    // スパンを使って表示、非表示を変更する
                    activeNextValue = span.active;
                }

                if(this.gameObject.activeSelf != activeNextValue) { this.gameObject.SetActive(activeNextValue); }
            }
        }

        /// <summary>
        /// Npcの状態を初期化する
        /// </summary>
        public void OnResetNpc()
        {
            var span = FindSpan();
            if(span != null)
            {
                // Start point and behaviour tree are applied independently; either one is skipped
                // when the span leaves it unset.
                if (span.startPoint != null)
                {
                    npc.startPoint = span.startPoint;
                    npc.currentPoint = span.startPoint;
                }

                if (!string.IsNullOrEmpty(span.behaviorTreeName))
                {
                    npc.ChangeBehaviorTree(span.behaviorTreeName, span.npcState);
                    npc.startState = span.npcState;
                    npc.state = span.npcState;
                }
            }
            // Stored even when null, so NeedReset stays false until progress moves into a
            // different span.
            currentSpan = span;
        }

        /// <summary>
        /// リセットが必要か
        /// </summary>
        public bool NeedReset
        {
            get
            {
                var span = FindSpan();
                // Example: with spans [0,10) and [10,20), after a reset at progress 5, progress 12
                // finds the second span and this reports true.
                if(currentSpan != span) { return true; }

                return false;
            }
        }

        /// <summary>
        /// 有効なスパン内にいるか
        /// </summary>
        public bool InActiveSpan()
        {
            var span = FindSpan();
            if(span == null) { return false; }

            return span.active;
        }

        /// <summary>
        /// 現在の進捗に合致するスパンを検索
        /// </summary>
        public NpcExistSpan FindSpan()
        {
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTask.progress;
            foreach(var span in spans)
            {
                // Start is inclusive and end exclusive, and the first match in list order wins if
                // spans overlap; a span from 3 to 7 covers 3 but not 7.
                if(span.startProgress <= progress && progress < span.endProgress)
                {
                    return span;
                }
            }
            return null;
        }
    }
}
