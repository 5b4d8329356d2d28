/*
 * Spawn point data with candidate foodstuffs and timing. A fixedSpawnNum of 0 or less means a
 * random count, and fixedSpawnHour -1 means no fixed hour.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/FoodstuffSpawnPoint")]
	public class FoodstuffSpawnPoint : ImportableObjectBase {
		[ImportableObjectReference(typeof(Foodstuff))]
		public Foodstuff[] foodstuffs;
		public int fixedSpawnNum = 0;
		public int respawnHour = 24;
		public int fixedSpawnHour = -1;
	}
}
