/*
 * Data asset wrapping the staff condition entries; the property returns the stored array itself.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/StaffConditionDataList")]
	public class MenuStaffConditionDataList : ScriptableObject
	{
		[SerializeField]
		private MenuStaffConditionData[] staffConditionDataList;

		public MenuStaffConditionData[] StaffConditionDataList => staffConditionDataList;
	}
}
