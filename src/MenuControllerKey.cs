/*
 * Data asset pairing prompt keys with their label text IDs by index.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/MenuControllerKey")]
	public class MenuControllerKey : ScriptableObject
	{
		public ControllerUIData.Key[] keys;

		public string[] textIds;
	}
}
