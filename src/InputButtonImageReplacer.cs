/*
 * On Start, sets the image sprite from InputHelper for the key and keeps the existing sprite when
 * none is found. For the page left and page right keys, Update hides the image while
 * LastInputKeybord is true and shows it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class InputButtonImageReplacer : MonoBehaviour
	{
		public string key;
		public Image image;

		private bool pageButton;

		private void Start()
		{
			if (key == InputAlias.PageRight || key == InputAlias.PageLeft)
			{
				pageButton = true;
			}
			
			Sprite sprite = InputHelper.FindButtonSprite(key);
			if (sprite != null)
			{
				image.sprite = sprite;
			}
		}

		private void Update()
		{
			if (pageButton)
			{
				if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord)
				{
					if (image.enabled)
					{
						image.enabled = false;
					}
				}
				else
				{
					if (!image.enabled)
					{
						image.enabled = true;
					}
				}
			}
		}
	}
}
