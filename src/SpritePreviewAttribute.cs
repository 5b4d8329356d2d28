/*
 * Attribute carrying a preview width and height for a sprite field, both defaulting to 64.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class SpritePreviewAttribute : PropertyAttribute
	{
		public readonly float width;
		public readonly float height;
		
		public SpritePreviewAttribute(float width=64f,float height=64f)
		{
			this.width=width;
			this.height=height;
		}
	}
}
