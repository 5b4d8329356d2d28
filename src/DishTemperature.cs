/*
 * Editor-created asset for a dish temperature; it adds nothing to ImportableObjectBase.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/DishTemperature")]
	public class DishTemperature : ImportableObjectBase 
	{
	}
}
