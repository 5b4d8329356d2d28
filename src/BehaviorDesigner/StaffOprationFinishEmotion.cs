/*
 * Behavior-tree action that plays the finish emotion effect of the staff's last operation on this
 * object. It always succeeds, so each skip case below simply ends without an effect.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("作業終了エモーション")]
	public class StaffOprationFinishEmotion : Action
	{
		private StaffEntity staff;

		private Npc npc;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			if ((UnityEngine.Object)staffCondition.LastOperation == (UnityEngine.Object)null)
			{
				return TaskStatus.Success;
			}
			// No emotion is shown while the staff is in trouble.
			if (staffCondition.InTrouble)
			{
				return TaskStatus.Success;
			}
			if ((UnityEngine.Object)staffCondition.LastOperation.finishEmotion == (UnityEngine.Object)null)
			{
				return TaskStatus.Success;
			}
			// The effect is spawned only when the NPC reports a playing scene.
			if (npc.ExistPlayingScene)
			{
				staffCondition.LastOperation.finishEmotion.InstantiateEffect(gameObject);
			}
			return TaskStatus.Success;
		}
	}
}
