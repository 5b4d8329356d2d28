/*
 * Singleton giving access to the added-value list, with lookups clamped to the list's index range.
 */
using System.Collections.Generic;
using UnityEngine;
namespace BRIMELIN {
	public class FoodstuffAddedValueRepository : SingletonMonoBehaviour<FoodstuffAddedValueRepository> {
		[SerializeField]
		private FoodstuffAddedValueList addedValues;
		public List<FoodstuffAddedValue> GetList(){ return this.addedValues.list; }
		public int AddedValueMax { get { return this.GetList().Count - 1; } }
		public int AddedValueMin { get { return 0; } }
		/// <summary>
		/// Out-of-range values clamp to the ends: with five entries, Find(7) returns index 4 and
		/// Find(-2) returns index 0.
		/// </summary>
		public FoodstuffAddedValue Find(int addedValue){ List<FoodstuffAddedValue> vl_list = this.GetList(); if (vl_list.Count <= addedValue){ return vl_list[vl_list.Count - 1]; } if (addedValue < 0){ return vl_list[0]; } return vl_list[addedValue]; }
	}
}
