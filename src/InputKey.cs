/*
 * Holds an input key's icon, description and name; Emoji falls back to the sprite's name when its
 * own value is unset.
 */
using UnityEngine;

namespace BRIMELIN
{
	[System.Serializable]
	public class InputKey : object
	{
		public Sprite sprite;

		public string description;

		public string inputName;

		[SerializeField]
		private string emoji;

		public string Emoji
		{
			get
			{
				if (string.IsNullOrEmpty(emoji))
				{
					return sprite.name;
				}
				else
				{
					return emoji;
				}
			}
		}
	}
}
