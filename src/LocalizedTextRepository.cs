/*
 * Resolves text IDs to strings through two static dictionaries: one for the default language,
 * always present, and one for the current language when it differs. LocalizedText components
 * register their asset paths on Awake through Add, which loads each path into both. Find asks the
 * current dictionary first and falls back to the default. On a language change, the current
 * dictionary is rebuilt from the default dictionary's keys.
 */
using UnityEngine;
using System;
using System.IO;
using DIY;
using UnityEngine.Serialization;

namespace BRIMELIN
{
	public class	LocalizedText	: MonoBehaviour
	{
		[SerializeField]
		private	LocalizedTextPath textPath;
		public LocalizedTextPath TextPath
		{ 
			get => textPath; 
			set => textPath = value; 
		}

		public string Find( string textID )
		{
			LocalizedTextReference textReference = new LocalizedTextReference( textPath, textID );
			return LocalizedTextRepository.Find( textReference );
		}
		public void Load()
		{
			if ( textPath == null ) {
				Debug.LogErrorFormat( gameObject, "LocalizedText textPath is null. {0}", Utility.GetPath( transform, "/", 10 ) );
				return;
			}
			// Add initializes the repository itself, so this works even before the repository
			// component's Awake has run.
			LocalizedTextRepository.Add( textPath.Path );
		}
		private void Awake()
		{
			Load();
		}
	}
	public class	LocalizedTextPath	: ScriptableObject
	{
		public	LocalizedTextPath( )
		{
		}
		[SerializeField]
		private	string	path	= string.Empty;

		public string Path { 
			get => path; 
			set => path = value; 
		}
	}
	[Serializable]
	public class	LocalizedTextReference
	{
		public	LocalizedTextReference( LocalizedTextPath textPath, string textID )
		{
			this.textPath=textPath;
			this.textID=textID;
		}
		public	LocalizedTextReference(){
		}
		public LocalizedTextPath TextPath { 
			get => textPath; 
			set => textPath = value; 
		}
		public string TextID { 
			get => textID;
			set => textID = value; 
		}

		[FormerlySerializedAs("path")]
		[SerializeField]
		private	LocalizedTextPath	textPath;
		[SerializeField]
		private	string	textID	= string.Empty;
	}
	public class	LocalizedTextRepository	: SingletonMonoBehaviour<LocalizedTextRepository>
	{
		static TextDictionary textDictionary = null;
		static TextDictionary textDictionaryDefault = null;

		public static void Add(string textPath)
		{
			Initialize();
			if (textDictionary != null)
			{
				textDictionary.Add(textPath);
			}
			textDictionaryDefault.Add(textPath);
		}
		public static string	Find( LocalizedTextReference textReference )
		{
			// Only a null or empty result falls back. The error strings from TextDictionary are
			// non-empty and are returned as they are.
			if (textDictionary != null)
			{
				string text = textDictionary.Find(textReference);
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			return textDictionaryDefault.Find(textReference);
		}
		public static bool	Exist( LocalizedTextReference textReference )
		{
			if (textDictionary != null)
			{
				// Unlike Find there is no fallback: when a current dictionary exists, only it is
				// asked.
				return textDictionary.Exist(textReference);
			}
			return textDictionaryDefault.Exist(textReference);
		}

		public static string NotFindMessage( LocalizedTextReference textReference )
		{
			return TextDictionary.NotFindMessage(textReference);
		}
		public static string AssetNotFindMessage( string asset )
		{
			return TextDictionary.AssetNotFindMessage(asset);
		}


		public void ChangeLanguage()
		{
			string currentLanguage = LocaleRepository.Language;


			if (textDictionary != null)
			{
				textDictionary.Dispose();
				textDictionary = null;
			}

			// Built from the default dictionary's keys, so every path registered so far is loaded
			// in the new language. When the language equals the default, only the default
			// dictionary is used.
			if (LocaleRepository.DefaultLanguage != currentLanguage)
			{
				textDictionary = new TextDictionary(LocaleRepository.Language, textDictionaryDefault);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}


		static bool initialized = false;
		public static void Initialize()
		{
			if (initialized)
			{
				return;
			}
			// Must run first, so DefaultLanguage and Language are set from the publish region
			// before the dictionaries open their bundles.
			LocaleRepository.Initialize();
			textDictionaryDefault = new TextDictionary(LocaleRepository.DefaultLanguage);
			if (LocaleRepository.DefaultLanguage != LocaleRepository.Language)
			{
				textDictionary = new TextDictionary(LocaleRepository.Language);
			}
			initialized = true;

		}
	}
}
