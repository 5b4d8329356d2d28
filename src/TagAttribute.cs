/*
 * Marker attribute with no data, placed on serialized fields.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class TagAttribute : PropertyAttribute
	{

	}
}
