/*
 * Decides the outcome of staff operations in the Order, Serve and Cook categories. Initialize
 * builds one CategoryCondition per category and sorts every StaffOperation into it: a success
 * entry becomes operationSuccess, and failure entries go into operations. Evaluate rolls a fail
 * check from status rates, added fail rate and level against dish rank. It returns the success
 * entry or a failure picked by weight or fixed index, records the result on the condition, and can
 * lower the order's service points. TryTransitionTrouble separately rolls whether staff enter
 * trouble, which switches them to trouble fail rates and trouble weights.
 */
using System.Collections.Generic;


namespace BRIMELIN
{
	public class StaffOperationEvaluator : SingletonMonoBehaviour<StaffOperationEvaluator>
	{
		/// <summary>
		/// Normal rolls through EvaluateTransitionTrouble, Never never starts trouble, and Alway
		/// starts it whenever the staff is not already in trouble.
		/// </summary>
		public enum TroubleMode
		{
			Normal,
			Never,
			Alway,
		}

		public class CategoryCondition
		{
			public enum EvaluateMode
			{
				Normal,
				SuccessOnly,
				FailedOnly,
			}
			public StaffOperation operationSuccess;
			public StaffOperation.Category category;
			/// <summary>
			/// When set, SelectOperation returns operations[fixedSelectOperationNo] instead of a
			/// weighted random pick.
			/// </summary>
			public bool fixedSelection;
			public int fixedSelectOperationNo;
			public EvaluateMode evaluateMode;
			public List<StaffOperation> operations = new List<StaffOperation>();

			public CategoryCondition(StaffOperation.Category category)
			{
				this.category = category;
			}

			public void Add(StaffOperation operation)
			{
				// A later success entry replaces an earlier one, while failures keep the order of
				// staffOperations.list, which sets both the weighted ranges and the fixed indices.
				if (operation.success)
				{
					operationSuccess = operation;
				}
				else
				{
					operations.Add(operation);
				}
			}

			public StaffOperation SelectOperation(bool trouble)
			{

				if (fixedSelection)
				{
					// The clamped index is written back, so with three operations an index of 5
					// becomes 2.
					fixedSelectOperationNo = UnityEngine.Mathf.Clamp(fixedSelectOperationNo, 0, operations.Count - 1);
					return operations[fixedSelectOperationNo];
				}
				else
				{
					return StaffOperationEvaluator.SelectOperation(operations, trouble);

				}
			}

			public bool EvaluateOperationFail(
				StaffCondition condition,
				int orderDishRank)
			{
				if (evaluateMode == EvaluateMode.SuccessOnly)
				{
					return false;
				}
				else if (evaluateMode == EvaluateMode.FailedOnly)
				{
					return true;
				}
				return StaffOperationEvaluator.EvaluateOperationFail(
					condition, orderDishRank);
			}

			public void SetFixedSelectOperation(string operationName)
			{
				// Index 0 is kept when no importName matches.
				fixedSelectOperationNo = 0;
				for (int i = 0; i < operations.Count; ++i)
				{
					if (operations[i].importName == operationName)
					{
						fixedSelectOperationNo = i;
						break;
					}
				}
			}

			public string FixedSelectOperationName()
			{
				if (0 <= fixedSelectOperationNo && fixedSelectOperationNo < operations.Count)
				{
					return operations[fixedSelectOperationNo].importName;
				}
				// Returns a fixed text when the stored index is outside the list.
				return "範囲外";
			}

			public string GetName()
			{
				return StaffOperation.CategoryNames[(int)category];
			}
		}

		public StaffOperationList staffOperations;

		public List<CategoryCondition> staffOperationCategories;
		public TroubleMode troubleMode;
		bool initialized;

		public StaffOperationEvaluator()
		{
		}

		public CategoryCondition FindCategoryCondition(StaffOperation.Category category)
		{
			foreach (var cate in staffOperationCategories)
			{
				if (cate.category == category)
				{
					return cate;
				}
			}
			return null;
		}

		public void Initialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			staffOperationCategories = new List<CategoryCondition>();
			staffOperationCategories.Add(new CategoryCondition(StaffOperation.Category.Order));
			staffOperationCategories.Add(new CategoryCondition(StaffOperation.Category.Serve));
			staffOperationCategories.Add(new CategoryCondition(StaffOperation.Category.Cook));

			foreach (var item in staffOperations.list)
			{
				AddOperation(item);
			}
		}

		public StaffOperation Evaluate(Staff staff, StaffOperation.Category category, Order order)
		{
			StaffCondition condition = StaffConditionRepository.Instance.Find(staff);

			var sos = EvaluateStaffOperation(condition, category, order.orderDish.Rank);

			// The order's points only ever decrease, so it keeps the lowest addEvaluationPoints
			// among all evaluated operations.
			if (sos.addEvaluationPoints < order.evaluatedStaffService)
			{
				order.evaluatedStaffService = sos.addEvaluationPoints;
			}
			return sos;
		}

		public bool TryTransitionTrouble(StaffCondition condition, System.TimeSpan gameTime)
		{
			// Staff already in trouble are not rolled again, and the return value reports the
			// state after any transition.
			if (condition.InTrouble == false)
			{
				switch (troubleMode)
				{
					case TroubleMode.Normal:
						if (EvaluateTransitionTrouble(condition, gameTime))
						{
							condition.StartTrouble(gameTime);
						}
						break;
					case TroubleMode.Never:
						break;
					case TroubleMode.Alway:
						condition.StartTrouble(gameTime);
						break;
				}
			}
			return condition.InTrouble;
		}

		public StaffOperation EvaluateStaffOperation(StaffCondition condition, StaffOperation.Category category, int orderDishRank)
		{
			var cate = FindCategoryCondition(category);

			StaffOperation staffOperation;

			// The fail roll uses the current InTrouble state, because no trouble transition
			// happens here.
			bool operationFail = cate.EvaluateOperationFail(condition, orderDishRank);

			if (operationFail)
			{
				staffOperation = cate.SelectOperation(condition.InTrouble);
			}
			else
			{
				staffOperation = cate.operationSuccess;
			}

			// The outcome is recorded on the condition before it is returned, whether it succeeded
			// or failed.
			condition.DecisionOperation(staffOperation);
			return staffOperation;
		}

		#region Static

		public static bool EvaluateTransitionTrouble(StaffCondition condition, System.TimeSpan gameTime)
		{
			// No roll happens before trobuleResetTime plus the staff's
			// troubleResetAfterInvalidTime; for example, a reset at 10 minutes with a 5-minute
			// delay blocks rolls until 15 minutes.
			if (gameTime.Ticks < condition.staff.troubleResetAfterInvalidTime.Ticks + condition.trobuleResetTime.Ticks)
			{
				return false;
			}
			var status = condition.GetStatus();

			float rate = status.troubleTransitionRate + condition.AddTrobuleRiseRate;

			return EvaluateTransitionTrouble(rate);
		}


		public static bool EvaluateTransitionTrouble(float rate)
		{
			float r = UnityEngine.Random.Range(0, 1f);
			// With a rate of 0.3, about 30% of rolls enter trouble, and a rate of 0 or below never
			// does.
			return r < rate;
		}


		public static bool EvaluateOperationFail(float operationFailRate, float operationFailRateOnTrouble, bool trouble)
		{
			float r = UnityEngine.Random.Range(0, 1f);
			if (trouble)
			{
				return operationFailRateOnTrouble > r;
			}
			else
			{
				return operationFailRate > r;
			}
		}

		public static bool EvaluateOperationFail(StaffCondition condition, int orderDishRank)
		{
			var status = condition.GetStatus();
			float rate = status.operationFailRate + condition.AddFailRate;
			float rateOnTrouble = status.operationFailRateOnTrouble + condition.AddFailRate;

			// For example, a rate of 0.2 at level 5 against dish rank 3 with a factor of 0.05
			// gives a diff of 2, and subtracting 0.1 leaves 0.1; a level below the dish rank
			// raises the rate instead.
			if ((0 < orderDishRank) && 0 < condition.staff.operationSuccessRateForDishRank)
			{
				int diffLevel = status.level - orderDishRank;
				float lvSuccessRate = diffLevel * condition.staff.operationSuccessRateForDishRank;
				rate -= lvSuccessRate;
				rateOnTrouble -= lvSuccessRate;
			}
			// Clamping keeps both rates within 0 to 1 after the additions and subtractions.
			rate = UnityEngine.Mathf.Clamp(rate, 0f, 1f);
			rateOnTrouble = UnityEngine.Mathf.Clamp(rateOnTrouble, 0f, 1f);

			return EvaluateOperationFail(
				rate,
				rateOnTrouble,
				condition.InTrouble);
		}

		public static StaffOperation SelectOperation(List<StaffOperation> operationList, bool trouble)
		{
			float totalRate = GetTotalOccurrenceRate(operationList, trouble);

			// With weights 1 and 3 the total is 4, so r = 2.5 passes the first upper bound of 1
			// and is below the second bound of 4, which picks the second operation.
			float r = UnityEngine.Random.Range(0, totalRate);

			float lower = 0, upper;

			foreach (StaffOperation operation in operationList)
			{
				upper = operation.GetOccurrenceRate(trouble) + lower;
				if (r < upper)
				{
					return operation;
				}
				lower = upper;
			}

			// This is reached when r equals the total, since the float Range can return its
			// maximum.
			return operationList[operationList.Count - 1];
		}

		public static float GetTotalOccurrenceRate(List<StaffOperation> operationList, bool trouble)
		{
			float totalRate = 0;
			foreach (StaffOperation operation in operationList)
			{
				totalRate += operation.GetOccurrenceRate(trouble);
			}
			return totalRate;
		}

		#endregion

		private void AddOperation(StaffOperation operation)
		{
			// Operations whose category has no CategoryCondition are dropped.
			CategoryCondition cate = FindCategoryCondition(operation.category);
			if (cate != null)
			{
				cate.Add(operation);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			Initialize();
		}
	}
}
