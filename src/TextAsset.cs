/*
 * A serialized table of ID and text pairs for one localized asset. Within this namespace the name
 * TextAsset means this class, not Unity's.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class	TextAsset	: ScriptableObject
	{
		[System.Serializable]
		public class	KeyTextPair
		{
			public KeyTextPair( string id, string text )
			{
				this.id = id;
				this.text = text;
			}
			public KeyTextPair()
			{
			}
			[UnityEngine.Serialization.FormerlySerializedAs( "key" )]
			public	string	id;
			[TextArea( 1, 5 )]
			public	string	text;
		}
		public	List< KeyTextPair >	Texts			= new List< KeyTextPair >( );

		public void	Add( string id, string text )
		{
			Texts.Add( new KeyTextPair( id, text ) );
		}
		public	bool	Exist( string id )
		{
			foreach (var it in Texts ) {
				if ( it.id == id ) {
					return	true;
				}
			}
			return	false;
		}
		/// <summary>
		/// Linear search in which the first match wins when IDs repeat. An unknown ID throws, and
		/// TextDictionary.Find catches that.
		/// </summary>
		public	string	Find( string id )
		{
			foreach (var it in Texts ) {
				if ( it.id == id ) {
					return	it.text;
				}
			}
			throw new System.Collections.Generic.KeyNotFoundException( );
		}
		/// <summary>
		/// Returns an empty string when no entry has this text.
		/// </summary>
		public	string	FindID( string text )
		{
			foreach (var it in Texts ) {
				if ( it.text == text ) {
					return	it.id;
				}
			}
			return	string.Empty;
		}
	}
}
