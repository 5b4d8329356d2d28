/*
 * List of dragon color assets that turns a color index into a localized name, or into a not-found
 * message string when no entry matches.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/DragonColorList")]
	public class DragonColorList : ImportableObjectList<DragonColor>
	{
		public string GetLocalizedName(int index)
		{
			var item = list.Find(x => x.colorIndex == index);
			if (item == null) {
				return string.Format("Dragon Color not find. index = {0} ", index);
			}
            return item.GetLocalizedName();
		}
	}
}
