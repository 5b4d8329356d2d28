/*
 * Chooses the list of selectable languages from the build's publish region, keeps the current and
 * default language codes in static fields, and switches language on request. Initialize sets both
 * codes once from the region. ChangeLanguage checks a code against the list and falls back to the
 * device language. It then has LocalizedTextRepository reload its texts and raises
 * OnLanguageChanged so listeners redraw. The options screen reaches ChangeLanguage through
 * OnApplyOptions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BRIMELIN
{

	/// <summary>
	/// One selectable language. code is the key every lookup matches on, language ties it to the
	/// device language, and text is the label CurrentLanguageText returns for it.
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/Local/Locale")]
	public class Locale : ScriptableObject
	{
		public SystemLanguage language;
		public string code;
		public string         languageName;
		public LocalizedTextReference text;
		public	int	characterNameLength = 12;
	}
	[CreateAssetMenu(menuName = "BRIMELIN/Local/LocaleList")]
	public class LocaleList : ScriptableObject
	{
		public List<Locale> list;
	}
	public class LocaleRepository : SingletonMonoBehaviour<LocaleRepository>
	{
		public LocaleList CurrentLocaleList
		{
			get
			{
				// Chosen on first access and cached for this instance, so the region is read only
				// once.
				if (currentLocaleList == null)
				{
					switch(BuildInformation.Instance.publishRegion)
					{
						case BuildInformation.PublishRegion.US:
							currentLocaleList = localeListUS;
							break;
						case BuildInformation.PublishRegion.Asia:
							currentLocaleList = localeListAsia;
							break;
						case BuildInformation.PublishRegion.Japan:
							currentLocaleList = localeListJapan;
							break;
						case BuildInformation.PublishRegion.Europe:
							currentLocaleList = localeListEurope;
							break;
						default:
							currentLocaleList = localeListNone;
							break;
					}
				}
				return currentLocaleList;
			}
		}

		public static string Language
		{
			get
			{
				return currentLanguage;
			}
			private set
			{
			}
		}

		public int GetCharacterNameLength()
		{
			Locale locale = FindLocale(Language);
            return locale.characterNameLength;
		}
		public Locale FindLocale(string language)
		{
			// Matches on code and returns null when the list has no such entry.
			return CurrentLocaleList.list.Find(x => x.code == language);
		}
		public int CurrentLanguageIndex()
		{
			return CurrentLocaleList.list.FindIndex(x => x.code == currentLanguage);
		}
		public int SelectableLanguageLength()
		{
			return CurrentLocaleList.list.Count;
		}
		public string CurrentLanguageText()
		{
			var locale = CurrentLocaleList.list.Find(x => x.code == currentLanguage);
			return LocalizedTextRepository.Find(locale.text);
		}

		public static int ChangeLanguageIndexSign(int sign)
		{
			// Example with three languages at index 1: sign +1 gives 2 and switches. At index 2
			// the clamp keeps 2, so it returns without a change. An unknown current code gives
			// index -1, and +1 then selects entry 0.
			var repo = SingletonMonoBehaviour<LocaleRepository>.Instance;
			var currentIndex = repo.CurrentLanguageIndex();
			var nextIndex = currentIndex + sign;
			nextIndex = Mathf.Clamp(nextIndex, 0, repo.SelectableLanguageLength() - 1);
			if(currentIndex == nextIndex)
			{
				return currentIndex;
			}
			ChangeLanguage(repo.CurrentLocaleList.list[nextIndex].code);
			return nextIndex;
		}

		/// <summary>
		/// These hold until Initialize sets them from the publish region.
		/// </summary>
		static string currentLanguage = "ja";
		static string defaultLanguage = "ja";

		public static string DefaultLanguage
		{
			get { return defaultLanguage; }
		}

		static bool initialized = false;
		public static Action OnLanguageChanged;

		LocaleList currentLocaleList = null;

		public static bool ChangeLanguage(string language)
		{
			// This is compared before the fallback below, so a request that falls back to the
			// current code still reloads texts and raises the event.
			if(currentLanguage == language)
			{
				return false;
			}
			if (SingletonMonoBehaviour<LocalizedTextRepository>.IsNullInstance)
			{
				return false;
			}

			Debug.Log("Locale ChangeLanguage " + language);
			var locale = SingletonMonoBehaviour<LocaleRepository>.Instance.FindLocale(language);

			// An unknown or empty code is replaced by the device language match from
			// SystemLanguageCode.
			if (locale == null || string.IsNullOrEmpty(language))
			{
				language = SingletonMonoBehaviour<LocaleRepository>.Instance.SystemLanguageCode();
			}
			currentLanguage = language;
			// Texts are reloaded before the event fires, so listeners read the new language.
			SingletonMonoBehaviour<LocalizedTextRepository>.Instance.ChangeLanguage();

			if (OnLanguageChanged != null)
			{
				OnLanguageChanged();
			}
			return true;
		}

		[SerializeField]
		LocaleList localeListNone;
		[SerializeField]
		LocaleList localeListUS;
		[SerializeField]
		LocaleList localeListEurope;
		[SerializeField]
		LocaleList localeListJapan;
		[SerializeField]
		LocaleList localeListAsia;

		protected override void Awake()
		{
			base.Awake();
		}

		void Start()
		{
			OptionSystemContorol.OnApplyOptions += OnApplyOptions;
		}

		public string SystemLanguageCode()
		{
			var systemLanguage = Application.systemLanguage;

			// Takes the first locale matching the device language, or else the first entry of the
			// list.
			var first = CurrentLocaleList.list.Find(x => x.language == systemLanguage);
			if (first == null)
			{
				return CurrentLocaleList.list[0].code;
			}
			return first.code;
		}
		public void AppendDebugText( ref System.Text.StringBuilder builder )
		{
			builder.AppendFormat( "Language: {0}\n", Language );
		}
		void	OnApplyOptions()
		{
			// The value actually applied is written back, so an option holding an unknown code is
			// replaced by the fallback.
			ChangeLanguage( OptionInfo.Instance.Language );
			OptionInfo.Instance.Language	= Language;
		}
		public static void Initialize()
		{
			if (initialized)
			{
				return;
			}
			// Asia and Japan builds default to ja, every other region to en. The guard makes later
			// calls do nothing.
			if (BuildInformation.Instance.publishRegion == BuildInformation.PublishRegion.Asia || BuildInformation.Instance.publishRegion == BuildInformation.PublishRegion.Japan)
			{
				currentLanguage     = "ja";
				defaultLanguage     = "ja";
			}
			else
			{
				currentLanguage     = "en";
 				defaultLanguage     = "en";
			}
			initialized = true;
		}
	}
}
