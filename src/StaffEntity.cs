/*
 * Scene behaviour for a staff NPC that mirrors its StaffCondition trouble flag as a looping
 * emotion effect and takes orders. Awake links the Staff asset to this entity. Start subscribes to
 * the conversation-finished and scene-destroyed events and caches the sibling components that the
 * other members use. Update polls StaffConditionRepository and acts only when the condition's flag
 * differs from the cached inTrouble. The two event handlers resynchronise that cache.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class StaffEntity : MonoBehaviour
    {
        public Staff staff;
        private EmotionEffectEntity troubleEmotionEntity;    // トラブル表示エフェクト
        /// <summary>
        /// Last trouble state acted on; comparing against it stops Update from spawning an effect
        /// every frame.
        /// </summary>
        private bool inTrouble;                              // トラブルフラグ

        // メンバ
        private NpcStateSubject npcStateSubject;
        private OrderContractor orderContractor;
        private Npc npc;
        private Occupier occupier;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Awake()
        {
            // Awake runs before Start, so the Staff asset points at this entity before any Start
            // or Update of this object.
            staff.SetEntity(this);
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            ConversationSequencer.OnFinished += ConversationOnFinished;
            SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes += OnDestroyedScenes;
            orderContractor = GetComponent<OrderContractor>();
            npcStateSubject = GetComponent<NpcStateSubject>();
            npc = GetComponent<Npc>();
            occupier = GetComponent<Occupier>();
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // ゲームプレイ情報が有効でない場合は無視する
            if (!npc.ExistPlayingScene)
            {
                return;
            }

            StaffCondition condtion = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff);

            //トラブル表示
            if (condtion.InTrouble != inTrouble)
            {
                if (condtion.InTrouble == true)
                {
                    // トラブルがある場合は、感情を表示する
                    if (staff.troubleEmotion)
                    {
                        // Without a troubleEmotion, inTrouble is still updated below, so nothing
                        // is retried until the state changes again.
                        InstantiateTroubleEffect();
                    }
                }
                else
                {
                    StopTroubleEffectAndUI();
                }

                inTrouble = condtion.InTrouble;
            }
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        private void OnDestroy()
        {
            ConversationSequencer.OnFinished -= ConversationOnFinished;
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes -= OnDestroyedScenes;
            }
        }

        /// <summary>
        /// 会話終了通知
        /// </summary>
        private void ConversationOnFinished()
        {
            // The event is static and shared by every staff entity, so only the entity that was
            // the speaker reacts.
            if (gameObject != SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject())
            {
                return;
            }

            StaffCondition condtion = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff);
            if (condtion.InTrouble)
            {
                // トラブル中でエフェクトが無い場合は生成する
                if (troubleEmotionEntity == null)
                {
                    InstantiateTroubleEffect();
                }
            }
            else
            {
                npcStateSubject.SetActiveUI(false);
            }

            inTrouble = condtion.InTrouble;
        }

        /// <summary>
        /// 複数シーン破棄時
        /// </summary>
        private void OnDestroyedScenes()
        {
            StopTroubleEffectAndUI();
            // Cleared so the next Update shows the effect again if the condition is still in
            // trouble.
            inTrouble = false;
        }

        /// <summary>
        /// トラブルエフェクトの生成
        /// </summary>
        private void InstantiateTroubleEffect()
        {
            // トラブルがある場合は、感情を表示する
            GameObject obj = staff.troubleEmotion.InstantiateEffect(gameObject);
            troubleEmotionEntity = obj.GetComponent<EmotionEffectEntity>();
            // Looping keeps the effect running until StopTroubleEffectAndUI stops it.
            troubleEmotionEntity.SetLoop(true);
        }

        /// <summary>
        /// トラブルエフェクトと感情UIの強制停止
        /// </summary>
        private void StopTroubleEffectAndUI()
        {
            // 強制停止
            if (troubleEmotionEntity)
            {
                troubleEmotionEntity.Stop();
                // Nulled so ConversationOnFinished can tell that no effect is active.
                troubleEmotionEntity = null;
            }
            npcStateSubject.SetActiveUI(false);
        }

        /// <summary>
        /// 注文契約者を取得
        /// </summary>
        /// <returns></returns>
        public OrderContractor GetOrderContractor()
        {
            return orderContractor;
        }

        /// <summary>
        /// スタッフ注文を確保＆スポット使用解除
        /// </summary>
        /// <param name="time"></param>
        public NpcState TryReserveOrderAndUnoccupy(long time = 0L)
        {
            StaffCondition condtion = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff);
            if (condtion.EnableCafeWork == false)
            {
                // With cafe work disabled no order is tried, and null tells the caller there is no
                // state change.
                return null;
            }

            // 存在する全ての注文に対して評価する
            foreach (OrderList order in staff.acceptOrders)
            {
                // Orders are tried in acceptOrders order; the first successful reservation frees
                // the occupied spot and returns that order's next staff state.
                if (orderContractor.TryStaffReserveOrder(order, time))
                {
                    // スポットの使用解除
                    OccupyService.Unoccupy(occupier);

                    return order.nextStaffState;
                }
            }

            return null;
        }

        /// <summary>
        /// CafeState表示を作る
        /// </summary>
        /// <param name="lastOperation"></param>
        public void CreateCafeStateUI(StaffOperation lastOperation)
        {
            if (lastOperation == null)
            {
                return;
            }

            CafeStateUI.State state = lastOperation.success ? CafeStateUI.State.Success : CafeStateUI.State.Failure;
            // Only failures produce a state popup; a success returns without any UI.
            if (state == CafeStateUI.State.Success)
            {
                return;
            }
            npcStateSubject.CreateStateUI(state);
        }
    }
}
