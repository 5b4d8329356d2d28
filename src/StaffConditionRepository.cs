/*
 * Keeps one StaffCondition per Staff in staffs.list, held both in a serialized list and in a
 * dictionary keyed by Staff for lookup. Awake calls Initialize once, which creates both containers
 * and fills them through NewGame; later NewGame calls rebuild them from the current staff list.
 * Saving writes the list, and loading copies saved values into conditions that already exist, so
 * Initialize must run before OnLoad. HasOrder asks each staff's order contractor whether it holds
 * a given order.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	public class StaffConditionRepository : SingletonMonoBehaviour<StaffConditionRepository>, ISavedataSerializer
	{
		public StaffList staffs;
		public Staff chef;

		[UnityEngine.SerializeField]
		List<StaffCondition> staffConditions;
		/// <summary>
		/// Holds the same objects as staffConditions; Find and GetChefCondition throw
		/// KeyNotFoundException for any staff missing from staffs.list at the last NewGame.
		/// </summary>
		Dictionary<Staff, StaffCondition> staffConditionDictionary;
		bool initialized;

		public StaffConditionRepository()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}

		public void Initialize()
		{
			// Without this guard, a second call would replace the containers and discard every
			// current condition.
			if (initialized)
			{
				return;
			}
			initialized = true;
			staffConditions = new List<StaffCondition>();
			staffConditionDictionary = new Dictionary<Staff, StaffCondition>();
			NewGame();
		}

		public void NewGame()
		{
			staffConditions.Clear();
			staffConditionDictionary.Clear();
			foreach (Staff staff in staffs.list)
			{
				var cond = new StaffCondition(staff);
				staffConditions.Add(cond);
				// Dictionary.Add throws if staffs.list contains the same staff twice.
				staffConditionDictionary.Add(staff, cond);
			}
		}

		public StaffCondition Find(Staff staff)
		{
			return staffConditionDictionary[staff];
		}

		public List<StaffCondition> GetList()
		{
			return staffConditions;
		}

		public StaffCondition GetChefCondition()
		{
			return staffConditionDictionary[chef];
		}

		public bool IsChef(Staff staff)
		{
			return staff == chef;
		}

		public void ResetGameTime()
		{
			foreach (StaffCondition cond in staffConditions)
			{
				cond.ResetGameTime();
			}
		}

		public bool HasOrder(Order order)
		{
			if (order == null)
			{
				return false;
			}
			foreach (Staff staff in staffs.list)
			{
				var entity = staff.GetEntity();
				var orderContractor = entity.GetOrderContractor();
				// The ID is compared only when the contractor holds an order, and the first match
				// ends the scan.
				if (orderContractor.HasOrder && orderContractor.GetOrderID() == order.ID)
				{
					return true;
				}
			}
			return false;
		}

		#region ISavedataSerializer implementation

		public Savedata OnSave()
		{
			var sd = new StaffConditionRepositorySavedata();

			Savedata.SaveDataList(out sd.staffConditions, staffConditions);

			return sd;
		}

		public void OnLoad(Savedata ld)
		{
			var sd = ld as StaffConditionRepositorySavedata;

			foreach (StaffConditionSavedata staffCond in sd.staffConditions)
			{
				Staff staff;
				Savedata.LoadReference(out staff, staffCond.staff);
				// A saved reference that no longer resolves is skipped, and staff absent from the
				// save keep their current condition values.
				if (staff == null)
				{
					continue;
				}
				var cond = Find(staff);
				Savedata.LoadDirect(cond, staffCond);
			}
		}

		public System.Type GetSavedataType()
		{
			return typeof(StaffConditionRepositorySavedata);
		}

		#endregion
	}
}
