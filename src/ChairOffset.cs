/*
 * Editor-created asset that holds one seat offset per body size, read by ChairOffsetHelper.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(fileName = "ChairOffset", menuName = "BRIMELIN/ChairOffset")]
	public class ChairOffset : ScriptableObject
	{
	    public Vector2 small = Vector2.zero;
	    public Vector2 medium = Vector2.zero;
		public Vector2 large = Vector2.zero;
	}
}
