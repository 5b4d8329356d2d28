/*
 * Shows a per-language sprite on the object's Image, refreshed at Start and on every language
 * change. Japanese uses the sprite the Image held at Start. Other languages use the first infos
 * entry matching the language, or the first entry's sprite when none matches, so infos needs at
 * least one entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace BRIMELIN
{
	
	[RequireComponent(typeof(Image))]
	public class LocalizeSpriteSwitcher : MonoBehaviour
	{
		/// <summary>
		/// 言語と画像の紐付け情報
		/// </summary>
		[Serializable]
		public class LocalizeInfo
		{
			[Tooltip("言語")]
			public string language	= string.Empty;
			[Tooltip("画像")]
			public Sprite sprite	= null;
		}

		[Tooltip("画像の設定値")]
		[SerializeField]
		LocalizeInfo[]	infos	= null;

		private Image	titleImage		= null;
		private Sprite	jaTitleSprite	= null;
		private Sprite	enTitleSprite	= null;

		private void Start()
		{
			titleImage = GetComponent< Image >();
			jaTitleSprite = titleImage.sprite;
			enTitleSprite = infos[ 0 ].sprite;

			LocaleRepository.OnLanguageChanged += ReplaceSprite;
			ReplaceSprite();
		}

		private void OnDestroy()
		{
			LocaleRepository.OnLanguageChanged -= ReplaceSprite;
		}

		private void ReplaceSprite()
		{
			if( LocaleRepository.Language == "ja" )
			{
				titleImage.sprite = jaTitleSprite;
				return;
			}
			
			foreach( var info in infos )
			{
				if( LocaleRepository.Language == info.language )
				{
					titleImage.sprite = info.sprite;
					return;
				}
			}

			titleImage.sprite = enTitleSprite;
		}
	}
}
