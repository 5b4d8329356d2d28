/*
 * Asset that pairs a replacement texture with the bone holding the target renderer and with the
 * animation name endings that turn it on.
 */
namespace BRIMELIN
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "EventTexture", menuName = "BRIMELIN/EventTexture")]
	public class EventTexture : ScriptableObject
	{
		[SerializeField]
		private Texture texture;

		[SerializeField]
		private string[] animationNames;

		[SerializeField]
		private string boneName = string.Empty;

		public string BoneName
		{
			get
			{
				return this.boneName;
			}
		}

		public Texture Texture
		{
			get
			{
				return this.texture;
			}
		}

		public string[] AnimationNames
		{
			get
			{
				return this.animationNames;
			}
		}
	}
}
