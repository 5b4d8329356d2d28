/*
 * Asset for one dragon color; colorIndex is the key that DragonColorList.GetLocalizedName searches
 * by.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/DragonColor")]
	public class DragonColor : ImportableObjectBase 
	{
		//-------------------------------------------------
		// Editor settings.
		//-------------------------------------------------
        public int colorIndex;
    }
}
