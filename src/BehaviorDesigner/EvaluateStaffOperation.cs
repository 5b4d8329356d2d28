/*
 * Behavior-tree action that evaluates the staff's work in the chosen category against the order
 * this object currently holds. It then records the resulting operation in the global cafe work
 * status.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフ作業評価")]
	public class EvaluateStaffOperation : Action
	{
		public StaffOperation.Category category;

		private StaffEntity staff;

		private OrderContractor orderContractor;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
			orderContractor = GetComponent<OrderContractor>();
		}

		public override TaskStatus OnUpdate()
		{
			Order order = orderContractor.FindOrder();
			// With no order it logs an error but still reports success, so the tree moves on
			// without recording any operation.
			if (order == null)
			{
				Debug.LogError("Order is NULL");
				return TaskStatus.Success;
			}
			StaffOperation operation = SingletonMonoBehaviour<StaffOperationEvaluator>.Instance.Evaluate(staff.staff, category, order);
			SingletonMonoBehaviour<CafeWorksStatus>.Instance.AddStaffOperation(operation);
			return TaskStatus.Success;
		}
	}
}
