/*
 * Asset holding the list of FoodstuffSpawnRatio entries.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FoodstuffSpawnRatioList")]
	public class FoodstuffSpawnRatioList : ImportableObjectList<FoodstuffSpawnRatio> {
	}
}
