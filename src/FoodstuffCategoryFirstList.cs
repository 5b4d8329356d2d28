/*
 * Asset holding the list of FoodstuffCategoryFirst entries.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FoodstuffCategoryFirstList")]
	public class FoodstuffCategoryFirstList : ImportableObjectList<FoodstuffCategoryFirst> {
	}
}
