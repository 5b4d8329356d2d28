/*
 * Conditional that succeeds when the GameObject carries a SojournCustomer component, looked up
 * once in OnStart, and fails when the component is absent.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("逗留客かの判定")]
	public class IsSojournCustomer : Conditional
	{
		private SojournCustomer sojournCustomer;

		public override void OnStart()
		{
			sojournCustomer = GetComponent<SojournCustomer>();
		}

		public override TaskStatus OnUpdate()
		{
			if (sojournCustomer != null)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
