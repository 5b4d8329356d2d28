/*
 * Asset pairing a device's action-to-key bindings with its key icon list.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/KeyBindList")]
	public class KeyBindList : ScriptableObject
	{
		public InputKeyList keyList;

		public string deviceNameID;
		public KeyBind[] list;
	}
}
