/*
 * Data asset of tab icon infos looked up by id. GetIconIndex scans linearly and the first match
 * wins. An unknown id yields 0, so GetIconInfo falls back to the first entry.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/MenuTabIconInfoList")]
	public class MenuTabIconInfoList : ScriptableObject
	{
		[SerializeField]
		private MenuTabIconInfo[] iconsInfo;

		public MenuTabIconInfo[] IconsInfo => iconsInfo;

		public MenuTabIconInfo GetIconInfo(string id)
		{
			return iconsInfo[GetIconIndex(id)];
		}

		public int GetIconIndex(string id)
		{
			for (int i = 0; i < iconsInfo.Length; i++)
			{
				if (iconsInfo[i].id == id)
				{
					return i;
				}
			}
			return 0;
		}
	}
}
