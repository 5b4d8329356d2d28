/*
 * Asset holding the list of FoodstuffAddedValue entries that the repository indexes into.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FoodstuffAddedValueList")]
	public class FoodstuffAddedValueList : ImportableObjectList<FoodstuffAddedValue> {
	}
}
