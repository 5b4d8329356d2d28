/*
 * Behavior-tree action that mirrors the finish-emotion task for the start emotion. It spawns the
 * last operation's start effect on this object and succeeds in every case, including when it skips
 * the effect.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("作業開始エモーション")]
	public class StaffOprationStartEmotion : Action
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
			// Trouble suppresses the emotion even when one is set.
			if (staffCondition.InTrouble)
			{
				return TaskStatus.Success;
			}
			if ((UnityEngine.Object)staffCondition.LastOperation.startEmotion == (UnityEngine.Object)null)
			{
				return TaskStatus.Success;
			}
			// Without a playing scene the effect is skipped silently.
			if (npc.ExistPlayingScene)
			{
				staffCondition.LastOperation.startEmotion.InstantiateEffect(gameObject);
			}
			return TaskStatus.Success;
		}
	}
}
