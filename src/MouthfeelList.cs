/*
 * Editor-creatable list of Mouthfeel entries. All of its behaviour is inherited.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/MouthfeelList")]
	public class MouthfeelList : ImportableObjectList<Mouthfeel>
	{

	}
}
