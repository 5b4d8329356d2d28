/*
 * Holds the text tables of one language, loaded on demand from that language's asset bundle and
 * keyed by directory and file name. Add loads a table the first time its path is seen, and Find
 * looks up one ID in the table a reference names. The second constructor and ChangeLanguage load
 * the same set of tables again for another language. Lookup failures return error strings instead
 * of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DIY;
using UnityEngine;

namespace BRIMELIN
{
	public class TextDictionary : IDisposable
	{
		public	const string assetNullOrEmptyMessage = "[Error] asset is null or empty";
		public	const string keyNullOrEmptyMessage = "[Error] Key is null or empty";
		const string assetNotFindMessage	= "[Error] Asset not find. :";
		/// <summary>
		/// {0} is the reference's path object and {1} the text ID, matching the argument order in
		/// NotFindMessage.
		/// </summary>
		const string notFindMessage = "[Error] Text not find. textID:{1} \n asset:{0}";

		public	TextDictionary(string language)
		{
			this.language = language;
			assetBundleEntity = new AssetBundleEntity("localize/texts/" + this.language);
		}

		public	TextDictionary(string language, TextDictionary textDictionary)
		{
			this.language = language;
			assetBundleEntity = new AssetBundleEntity("localize/texts/" + this.language);

			// Copies the other dictionary's tables by key, not by content: each one is loaded
			// again from this language's bundle.
			List<DictionaryKey> keys = textDictionary.GetKeys();
			foreach(var key in keys)
			{
				var asset = Load(key.directory, key.asset, language);
				dictionary[key] = asset;
			}
		}

		public void Dispose( )
		{
			assetBundleEntity.Unload(false);
		}

		public void	Add( string textPath )
		{
			var key = new DictionaryKey( textPath );
			var asset = FindAsset( key );
			// A table whose load returned null is stored as null, which FindAsset reports as
			// missing, so a later Add tries the load again.
			if ( asset != null ) {
				return;
			}
			asset           = Load( key.directory, key.asset, language );
			dictionary[key] = asset;
		}
		public	bool	Exist( LocalizedTextReference textReference )
		{
			if( string.IsNullOrEmpty( textReference.TextID ) ) {
				return false;
			}
			if ( textReference.TextPath == null ) {
				return false;
			}
			var key			= new DictionaryKey( textReference.TextPath.Path );
			var asset		= FindAsset( key );
			if ( asset == null ) {
				return	false;
			}
			return	asset.Exist( textReference.TextID );
		}
		public	string	Find( LocalizedTextReference textReference )
		{
			if( string.IsNullOrEmpty( textReference.TextID ) ) {
				return	assetNullOrEmptyMessage;
			}

			// IDs beginning with # are returned unchanged as literal text, with no table lookup.
			if( textReference.TextID[0] == '#' ) {
				return	textReference.TextID;
			}

			if( string.IsNullOrEmpty( textReference.TextID ) ) {
				return	assetNullOrEmptyMessage;
			}

			if ( textReference.TextPath == null ) {
				return	assetNullOrEmptyMessage;
			}

			try
			{
				var key		= new DictionaryKey( textReference.TextPath.Path );
				var asset	= FindAsset( key );
				if( asset == null ) {
					return	AssetNotFindMessage( textReference.TextPath.Path );
				}
				// TextAsset.Find throws KeyNotFoundException for an unknown ID; the handler below
				// turns that into the logged error string.
				var text	= asset.Find( textReference.TextID );
				return	text;
			}
			catch ( KeyNotFoundException )
			{
				string message	= NotFindMessage( textReference );
				Debug.LogError( message );
				return message;
			}
			catch ( IndexOutOfRangeException )
			{
				string message	= NotFindMessage( textReference );
				Debug.LogError( message );
				return message;
			}
		}
		public static string NotFindMessage( LocalizedTextReference textReference )
		{
			return string.Format( notFindMessage, textReference.TextPath, textReference.TextID );
		}
		public static string AssetNotFindMessage( string asset )
		{
			return assetNotFindMessage + asset;
		}

		private List<DictionaryKey> GetKeys()
		{
			List<DictionaryKey> keys = new List<DictionaryKey>();
			foreach (var key in dictionary.Keys)
			{
				// Copies are taken so the list stays valid after ChangeLanguage clears the
				// dictionary.
				keys.Add(new DictionaryKey(key));
			}
			return keys;
		}

		public void ChangeLanguage(string language)
		{
			List<DictionaryKey> keys = GetKeys();

			dictionary.Clear();

			this.language = language;

			if (assetBundleEntity != null)
			{
				assetBundleEntity.Unload(false);
			}
			assetBundleEntity = new AssetBundleEntity("localize/texts/" + language);

			foreach (var key in keys)
			{
				var asset = Load(key.directory, key.asset, language);
				dictionary[key] = asset;
			}
		}

		class DictionaryKey
		{
			public	string	directory;
			public	string	asset;

			public	DictionaryKey(DictionaryKey key)
			{
				this.directory = key.directory;
				this.asset = key.asset;
			}
			public	DictionaryKey( string textPath )
			{
				// Example: path ui/menu gives directory ui and asset menu.
				directory	= Path.GetDirectoryName( textPath );
				asset		= Path.GetFileName( textPath );
			}
			public	int		GetHash( )
			{
				// Keys ab + c and a + bc hash alike, but the comparer checks both fields
				// separately, so they stay distinct.
				string text = directory + asset;
				return	text.GetHashCode( );
			}
		}

		class DictionaryKeyComparer : IEqualityComparer<DictionaryKey>
		{
			public bool	Equals( DictionaryKey left, DictionaryKey right )
			{
				if ( left.asset != right.asset )
					return	false;
				if ( left.directory != right.directory )
					return	false;
				return	true;
			}
			public int	GetHashCode( DictionaryKey key )
			{
				return	key.GetHash( );
			}
		}

		private TextAsset FindAsset(DictionaryKey key)
		{
			if (!dictionary.ContainsKey(key))
			{
				return null;
			}
			return dictionary[key];
		}

		private TextAsset Load( string resourceDirectory, string assetName, string language )
		{
			// With language en, directory ui and asset menu this is
			// assets/brimelin/localize/texts/en/ui/menu.asset.
			string path = "assets/brimelin/localize/texts/" + language + "/" + resourceDirectory + "/" + assetName + ".asset";
			TextAsset asset = assetBundleEntity.LoadAsset<TextAsset>( path );
			return	asset;
		}

		AssetBundleEntity				assetBundleEntity	= null;
		string							language			= null;
		Dictionary<DictionaryKey,TextAsset>	dictionary	= new Dictionary<DictionaryKey,TextAsset>( new DictionaryKeyComparer( ) );
	}
}
