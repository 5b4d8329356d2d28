/*
 * Saved record of one order: the customer, the ordered, served and eaten dishes, order, evaluation
 * and serve times as long values, the last taken character, the result, a foodstuff shortage flag,
 * and the separate evaluation scores with their total point and evaluation reference.
 */
using System;

namespace BRIMELIN
{
	[Serializable]
	public class OrderSavedata : Savedata
	{
		public SavedataObjectReference customer;
		public DishSavedata orderDish;
		public DishSavedata serveDish;
		public DishSavedata ateDish;
		public long orderTime;
		public long evaluateTime;
        public long serveTime;
        public SavedataObjectReference lastTakenCharacter;
        public Order.OrderResult result;
		public bool foodStuffsShortage;
		public int evaluatedStaffService;
		public int evaluatedTaste;
		public int evaluatedTemperature;
		public int evaluatedMouthfeel;
		public int evaluatedPoint;
		public SavedataObjectReference evaluation;
	}
}
