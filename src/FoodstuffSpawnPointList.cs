/*
 * Asset holding the list of FoodstuffSpawnPoint entries.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FoodstuffSpawnPointList")]
	public class FoodstuffSpawnPointList : ImportableObjectList<FoodstuffSpawnPoint> {
	}
}
