/*
 * Data asset holding a single integer added value.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/FoodstuffAddedValue")]
	public class FoodstuffAddedValue : ImportableObjectBase {
		public int addedValue;
	}
}
