/*
 * Editor-created asset list of DishTemperature entries; it adds nothing to ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/DishTemperatureList")]
	public class DishTemperatureList : ImportableObjectList<DishTemperature>
	{
	}
}
