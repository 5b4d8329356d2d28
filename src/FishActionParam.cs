/*
 * Singleton carrying the fished foodstuff that the result dialog reads.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FishActionParam : SingletonMonoBehaviour<FishActionParam>
	{
		public ProducedFoodstuff fishFoodStuff { get; set; }
	}
}
