/*
 * PlayMaker action that ends a staff member's trouble on its first update. It finds the staff
 * condition, resets the trouble at the current game time and drops additional requests. It then
 * forces the staff's reset state if one is set and restarts the idle and move animations. Targets
 * without StaffEntity, or not in trouble, finish untouched.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using BRIMELIN;

namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("スタッフのトラブル解除")]
    public class StaffTroubleStop : FsmStateAction
	{
        [RequiredField]
        [ObjectType(typeof(BRIMELIN.ConversationTrigger))]
        public FsmGameObject target;

		public override void Reset()
		{
		}

		public override void OnEnter()
		{
        }

		public override void OnUpdate()
		{
            var targetObject = target.Value;

            var staffEntity = targetObject.GetComponent<StaffEntity>();
            if(staffEntity == null)
            {
                Finish();
                return;
            }
            var condition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staffEntity.staff);
            if(condition.InTrouble == false)
            {
                Finish();
                return;
            }

            // A staff target that is in trouble must also carry Npc, because the steps below use
            // it.
            var npc = targetObject.GetComponent<Npc>();

            // 状態リセット
            condition.ResetTrouble(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);

            // 追加要求の破棄
            condition.ResetAdditionals();

            if (condition.staff.trobuleResetState != null)
            {
                npc.SetForceOverWriteState(condition.staff.trobuleResetState);
            }
            // モーション開始
            npc.ResetIdleAndMoveAnimationName();

            Finish();
		}
	}
}
