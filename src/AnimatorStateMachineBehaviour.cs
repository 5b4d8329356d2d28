using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIMELIN
{
	// アニメーターのステートを受信するイベント
	public interface IAnimatorStateReceiver : IEventSystemHandler
	{
		void OnAnimatorStateEnter(AnimatorStateInfo stateInfo);
		void OnAnimatorStateExit(AnimatorStateInfo stateInfo);
		void OnAnimatorStateUpdate(AnimatorStateInfo stateInfo);
	}

	public class AnimatorStateMachineBehaviour : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// ステートに入った通知を送る
			ExecuteEvents.Execute<IAnimatorStateReceiver>(animator.gameObject, null, (receiver, eventData)=> {
				receiver.OnAnimatorStateEnter(stateInfo);
			});
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// ステートを抜けるタイミングの通知を送る
			ExecuteEvents.Execute<IAnimatorStateReceiver>(animator.gameObject, null, (receiver, eventData)=> {
				receiver.OnAnimatorStateExit(stateInfo);
			});

		}

		// OnStateMachineEnter is called when entering a statemachine via its Entry Node
		override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}

		// OnStateMachineExit is called when exiting a statemachine via its Exit Node
		override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}

		// OnStateMove is called at each GUI event when the status is active
		public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			ExecuteEvents.Execute<IAnimatorStateReceiver>(animator.gameObject, null, (receiver, eventData)=> {
				receiver.OnAnimatorStateUpdate(stateInfo);
			});
		}

		// OnStateIK is called at each GUI event when the status is active
		public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
