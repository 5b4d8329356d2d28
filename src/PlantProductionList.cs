/*
 * Asset holding the list of PlantProduction entries.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/PlantProductionList")]
	public class PlantProductionList : ImportableObjectList<PlantProduction> {
	}
}
