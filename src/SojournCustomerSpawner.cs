/*
 * Keeps at most one sojourn NPC, matching the sojourn span for the current main quest progress.
 * The span list is read as consecutive thresholds: each entry covers progress from its own value
 * up to the next entry's, so the last entry only closes the previous range. SpawnSojournCustomer
 * spawns, keeps or replaces the NPC through CustomerSpawner, and despawns it when no span or
 * character applies. ExistSojournCustomer reports whether the current span has a character;
 * CustomerSpawner uses this to hold back a cafe seat.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class SojournCustomerSpawner : SingletonMonoBehaviour<SojournCustomerSpawner>
    {
        /// <summary>
        /// Places the current progress before, within or after a character's span; None means the
        /// character has no span.
        /// </summary>
        public enum SojournState
        {
            None,
            Before,
            Prgress,
            After,
        }

        /// <summary>
        /// スポーンプール
        /// </summary>
        public NpcPool pool;

        /// <summary>
        /// AIの挙動ファイル
        /// </summary>
        public string behaviorTreeName;

        /// <summary>
        /// 居候スポーンテーブル
        /// </summary>
        public SojournSpanList spanList;

        /// <summary>
        /// 出現ポイント
        /// </summary>
        public NpcNavigationPoint startPoint;

        /// <summary>
        /// 出現時の状態
        /// </summary>
        public NpcState startState;

        /// <summary>
        /// 出現中の居候NPC
        /// </summary>
        private Npc sojournNpc = null;

        /// <summary>
        /// コールバック追加
        /// </summary>
        private bool addCallback = false;

        /// <summary>
        /// 居候NPC
        /// </summary>
        public Npc SojournNpc { get { return sojournNpc; } }

        /// <summary>
        /// 指定した進行度範囲スパンを検索する
        /// </summary>
        /// <param name="questMainProgss">メインクエスト進行度</param>
        /// <returns>居候スパン</returns>
        public SojournSpan FindSojournSpan(int questMainProgss)
        {
            var list = spanList.list;
            // With thresholds 0, 10 and 20, progress 15 returns the entry at 10, while progress
            // below 0 or at 20 and above returns null.
            for(int i = 1; i < list.Count; ++i)
            {
                if(list[i-1].questMainProgress <= questMainProgss && questMainProgss < list[i].questMainProgress)
                {
                    return list[i-1];
                }
            }

            return null;
        }
        private void Start()
        {
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// 指定した進行度範囲スパンを検索する
        /// 現在の進行度を使用する
        /// </summary>
        /// <returns>居候スパン</returns>
        public SojournSpan FindSojournSpan()
        {
            return FindSojournSpan(QuestConditionRepository.Instance.QuestMainProgress);
        }

        public void DespawnSojournCustomer()
        {
            if(sojournNpc == null)
            {
                return;
            }

            CustomerSpawner.Instance.DespawnCustomer(pool, sojournNpc.gameObject);
            sojournNpc = null;
        }

        public bool ExistSojournCustomer()
        {
            var span = FindSojournSpan();
            if(span == null)
            {
                return false;
            }

            // A span without a character counts as no sojourn customer.
            return (span.character != null);
        }

        public void SpawnSojournCustomer()
        {
            var span = FindSojournSpan();
            if (span == null)
            {
                DespawnSojournCustomer();
                return;
            }

            if (span.character == null)
            {
                DespawnSojournCustomer();
                return;
            }

            // The same character keeps its existing NPC; a different character first has the
            // current NPC despawned.
            if (sojournNpc != null)
            {
                if (sojournNpc.character == span.character)
                {
                    // 切り替なしのため、新規生成しない
                    return;
                }

                DespawnSojournCustomer();
            }

            var spawned = CustomerSpawner.Instance.SpawnCustomer(pool, span.character, startPoint, behaviorTreeName, startState);
            sojournNpc = spawned.GetComponent<Npc>();
            // The span's navigation schedule is assigned to the freshly spawned NPC.
            sojournNpc.navigationSchedule = span.navigationSchedule;
        }

        /// <summary>
        /// キャラクターの居候状態を調べる。
        /// </summary>
        /// <param name="character">調べるキャラクター</param>
        /// <returns>居候状態</returns>
        public SojournState EvaluateSojournState(Character character)
        {
            if(character == null)
            {
                return SojournState.None;
            }

            var elem = spanList.list;
            SojournSpan span = null;
            SojournSpan span2 = null;
            // Stops before the last entry because each match needs a following entry as its end;
            // if the character appears in several spans, the last match wins.
            for (int i = 0; i < elem.Count - 1; ++i)
            {
                if(elem[i].character == character)
                {
                    span = elem[i];
                    span2 = elem[i+1];
                }
            }

            if(span == null)
            {
                return SojournState.None;
            }

            var questMainProgress = QuestConditionRepository.Instance.QuestMainProgress;
            if(questMainProgress < span.questMainProgress)
            {
                return SojournState.Before;
            }

            // For a span from 10 to 20, progress 5 is Before, 15 is Prgress and 20 is After.
            if(questMainProgress >= span2.questMainProgress)
            {
                return SojournState.After;
            }

            return SojournState.Prgress;
        }
    }
}
