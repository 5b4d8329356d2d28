/*
 * Scripts the tutorial customer by watching the main quest's current task. Each frame, once no
 * scene is loading and no story conversation is running, a change of task reference triggers one
 * update. The NPC is forced into the state for the tutorial phase: ordering, serving, eating,
 * cleaning or, otherwise, sitting. Its order is found or created and copied into the matching cafe
 * work list. The serving phase also removes the dish from the inventory, and the eating and
 * cleaning phases spawn a dish model.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// チュートリアル用のお客さん。
    /// クエストタスクの切り替わりに合わせて注文とステートを用意する。
    /// </summary>
    public class NpcTutorialCustomer : MonoBehaviour
    {
        /// <summary>
        /// 座る椅子。
        /// </summary>
        [SerializeField]
        private NpcNavigationGroup customerSeat = null;

        /// <summary>
        /// クエスト「チュートリアル」で使用。
        /// 片付けの段階で遷移させる退店ステート。
        /// </summary>
        [SerializeField]
        private NpcState stateDisappear = null;

        [SerializeField]
        private Recipe orderRecipe = null;

        [SerializeField]
        private NpcState eatDishState = null;

        private Npc npc;

        private NpcStateSubject npcStateSubject;

        private OrderContractor orderContractor;

        private QuestTask currentTask = null; // クエストタスクの切り替わりを検出するためにキャッシュする

        private void Start()
        {
            this.npc = this.GetComponent<Npc>();
            this.npcStateSubject = base.GetComponent<NpcStateSubject>();
            this.orderContractor = this.GetComponent<OrderContractor>();
        }

        private void Update()
        {
            // ロード中は待つ
            if (SceneSequencer.Instance.IsLoading)
            {
                return;
            }

            // ストーリー会話中は待つ
            if (ConversationSequencer.IsStoryConversation)
            {
                return;
            }

            QuestConditionRepository quest = QuestConditionRepository.Instance;
            // currentTask starts null, so the first qualifying frame with a task set also runs
            // this block.
            if (this.currentTask != quest.MainQuestCurrentTask) // クエストタスクが変わった瞬間
            {
                this.currentTask = quest.MainQuestCurrentTask;

                PlayableCafeWorks works = PlayableCafeWorks.Instance;
                if (works.Tutorial.IsInOrdering())
                {
                    ChangeState(works.StateWaitOrder);

                    Order order = FindOrCreateOrder();
                    orderContractor.CopyToList(works.WaitOrderList);
                }
                else if (works.Tutorial.IsInServing())
                {
                    ChangeState(works.StateWaitDish);

                    var failedDish = DishEvaluator.Instance.GetFailedDish();
                    // Only the first dish that either uses the order recipe or is the failed dish
                    // is removed; the break also stops iterating the collection just changed.
                    foreach (var dish in ItemInventory.Instance.DishList) // 注文した品物をインベントリから消す
                    {
                        if (dish.Dish.Recipe == orderRecipe || dish.Dish == failedDish)
                        {
                            ItemInventory.Instance.RemoveDish(dish);
                            break;
                        }
                    }

                    Order order = FindOrCreateOrder();
                    orderContractor.CopyToList(works.WaitServingList);
                }
                else if (works.Tutorial.IsInEating(currentTask))
                {
                    ChangeState(works.StateWaitEating);

                    Order order = FindOrCreateOrder();
                    works.SpawnDishModel(order, eatDishState); // 料理のモデルを出す。
                }
                else if (works.Tutorial.IsInCleaning())
                {
                    // Spawns the dish model, then despawns only the dish with the eaten state,
                    // before queuing the order for cleanup and forcing the leave state.
                    Order order = FindOrCreateOrder();
                    works.SpawnDishModel(order, eatDishState);
                    order.DespawnDishOnly(works.StateDishAte);
                    orderContractor.CopyToList(works.WaitCleanUpList);
                    npc.SetForceOverWriteState(stateDisappear);
                }
                else if (npc.GetState() != works.StateWaitEating)
                {
                    ChangeState(works.StateWaitSit);
                }
            }
        }

        private void ChangeState(NpcState state)
        {
            // Forcing is skipped when the NPC is already in that state.
            if (npc.GetState() != state)
            {
                npc.SetForceOverWriteState(state);
            }
        }

        /// <summary>
        /// Returns the contractor's existing order, or builds one for this NPC's seat. The built
        /// order uses a dish produced from the order recipe at a music action success rate of 1.0,
        /// cloned separately into the order, serve and ate dishes. Either way, the order is
        /// assigned to the contractor again.
        /// </summary>
        private Order FindOrCreateOrder()
        {
            Order order = orderContractor.FindOrder();
            if (order == null) // なければ作る
            {
                NpcNavigationPoint seatPoint = GetSeatPoint();
                order = OrderRepository.Instance.CreateOrder();
                order.customer = npc.character;
                order.SetSeatNavigationPoint(seatPoint);

                var param = new DishProducer.ProduceParam();
                param.recipe = orderRecipe;
                param.musicActionSuccessRate = 1.0f;
                var dish = DishProducer.Instance.Produce(param);

                order.orderDish = (Dish)dish.Clone();
                order.serveDish = (Dish)dish.Clone();
                order.ateDish = (Dish)dish.Clone();
            }

            orderContractor.SetOrder(order, false);

            return order;
        }

        /// <summary>
        /// Returns the seat in the group that is the NPC's current point. Returns null if the group
        /// is unset or the NPC is not on one of its seats, and that null is passed to a new order
        /// as its seat.
        /// </summary>
        private NpcNavigationPoint GetSeatPoint()
        {
            if (customerSeat == null)
            {
                return null;
            }

            List<NpcNavigationPoint> listNavigationPoints = customerSeat.GetList(); // 椅子の配列を取り出す
            for (int i = 0; i < listNavigationPoints.Count; ++i)
            {
                if (listNavigationPoints[i] == npc.currentPoint) // 自身が立っていた椅子を見つけてそれを返す
                {
                    return listNavigationPoints[i];
                }
            }

            return null;
        }
    }
}
