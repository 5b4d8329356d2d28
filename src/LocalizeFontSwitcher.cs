/*
 * Swaps the font of the Text or UguiNovelText on the same object at Start and whenever
 * LocaleRepository reports a language change. Japanese restores the font found when the component
 * was first fetched. Any other language loads a font from the asset bundle of the setting picked
 * by Type. The bundle reference is cached after the first load. Line spacing above 1 is dropped to
 * 1 for a translated font and restored for the Japanese one.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace BRIMELIN
{

	[RequireComponent(typeof(UnityEngine.UI.Text))]
	public class LocalizeFontSwitcher : MonoBehaviour
	{
		[SerializeField]
		private LocalizeFontSettingList settingList = null;

		[SerializeField]
		private Type type = Type.YasashisaBold;

		private bool              isReplaced         = false;
		private AssetBundleReference  assetBundleReference = null;
		private UnityEngine.UI.Text                text               = null;
		private UnityEngine.Font                   jpfont             = null;
		private UguiNovelText              novelText          = null;
		private float             originalLineSpacing = 1f;


		private void Awake()
		{
			FetchText();
		}

		private void FetchText()
		{
			if ( text != null )
			{
				return;
			}

			text = GetComponent< UnityEngine.UI.Text >();
			if ( text != null )
			{
				jpfont = text.font;
			}
			else
			{
				novelText = GetComponent< UguiNovelText >();
				if( novelText != null )
				{
					jpfont    = novelText.font;
				}
			}
		}

		private void Start()
		{
			LocaleRepository.OnLanguageChanged += ReplaceFont;
			ReplaceFont();
		}

		private void OnDestroy()
		{
			LocaleRepository.OnLanguageChanged -= ReplaceFont;
		}

		public void ReplaceFont()
		{
			FetchText();

			if ( LocaleRepository.Language == "ja" )
			{
				SetFont( jpfont );
				return;
			}

			// The order of the Type enum must match the order of settingList.settings.
			var setting = settingList.settings[ (int)type ];

			// アセットバンドルをロード
			if ( assetBundleReference == null )
			{
                // Loaded only once; later language switches reuse this bundle.
                assetBundleReference = SingletonMonoBehaviour< AssetBundleRepository >.Instance.Load( setting.fontAssetBundleName , true );
			}

			// 差し替えるフォントのファイル名を言語別に取得
			string assetName = GetAssetName( setting );

			// フォントを取得して当てる
            var font = assetBundleReference.AssetBundle.LoadAsset< UnityEngine.Font >( assetName );
			SetFont( font );
		}


		private string GetAssetName( LocalizeFontSetting setting )
		{
			// Korean and Traditional Chinese use their own file names; every other non-Japanese
			// language falls back to fontFileName.
			string language = LocaleRepository.Language;
            string assetFontFileName = setting.fontFileName;

			if ( language == "ko" )
			{
				assetFontFileName = setting.fontFileNameKO;
			}
			else if ( language == "zh-tw" )
			{
				assetFontFileName = setting.fontFileNameZHTW;
			}

            return Utility.GetAssetBundleAssetPath( setting.fontAssetBundleName, assetFontFileName );
		}


		private void SetFont( UnityEngine.Font font )
		{
            if ( text != null )
            {
                ApplyText( text, font );
			}
			else if( novelText != null )
			{
                ApplyText( novelText, font );
			}
        }

		/// <summary>
		/// フォントを適用する
		/// </summary>
		/// <param name="text"></param>
		/// <param name="font"></param>
		private void ApplyText( Text text, Font font )
		{
            text.font = font;

			// 翻訳フォントを当てた場合は行間が狭いので微調整を行う
			if( font != jpfont && text.lineSpacing > 1f )
			{
				// The authored spacing is saved so that switching back to the Japanese font can
				// restore it.
				originalLineSpacing = text.lineSpacing;
				text.lineSpacing = 1f;
			}
			else if( font == jpfont && originalLineSpacing > 1f )
			{
				text.lineSpacing = originalLineSpacing;
			}
        }


		public enum Type
		{
			YasashisaBold ,
			Boku2Bold ,
		}
	}
}
