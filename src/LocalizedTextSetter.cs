/*
 * Fills the Text component on the same object from a text reference when it starts, and again
 * after every language change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{	
	[RequireComponent( typeof( Text ) )]
	public class LocalizedTextSetter : MonoBehaviour
	{
		[SerializeField]
		LocalizedTextReference textReference;
		Text text;
		LocalizeFontSwitcher fontSwither;
		public void SetTextReference( LocalizedTextReference textReference )
		{
			this.textReference = textReference;

			UpdateText( );
		}

		public void UpdateText(LocalizedTextPath path, string textID)
		{
			if (textReference== null)
			{
				textReference = new LocalizedTextReference();
			}

			// Unlike SetTextPath and SetTextID, this overwrites both fields even when they are
			// null or empty.
			textReference.TextPath = path;
			textReference.TextID = textID;
			UpdateText();
		}


		public void SetTextPath( LocalizedTextPath textPath )
		{
			// Through the private overload an empty ID leaves the current ID in place, so only the
			// path changes. SetTextID likewise keeps the path.
			SetTextReference( textPath, string.Empty );
			UpdateText( );
		}
		public void SetTextID( string textID )
		{
			SetTextReference( null, textID );
			UpdateText( );
		}
		public	string	GetTextID( )
		{
			return	textReference == null ? string.Empty : textReference.TextID;
		}

		void Start()
		{
			UpdateText( );
			LocaleRepository.OnLanguageChanged += UpdateText;
		}

		private void OnDestroy()
		{
			if ( text != null ) {
				text.text = string.Empty;
				text = null;
			}
			textReference = null;
			// The event is static, so without this it would keep calling into the destroyed
			// component.
			LocaleRepository.OnLanguageChanged -= UpdateText;
		}
		private void SetTextReference( LocalizedTextPath textPath, string textID )
		{
			if ( textReference == null ) {
				textReference = new LocalizedTextReference( );
			}
			if ( textPath != null ) {
				textReference.TextPath = textPath;
			}
			if ( !string.IsNullOrEmpty( textID ) ) {
				textReference.TextID = textID;
			}
		}
		private	void	UpdateText( )
		{
			if ( text == null ) {
				text = GetComponent< Text >( );
			}
			if ( fontSwither == null ) {
				fontSwither	= GetComponent< LocalizeFontSwitcher >( );
			}
			// With no reference the label keeps whatever text it already has.
			if ( textReference != null ) {
				text.text				= LocalizedTextRepository.Find( textReference );
			}
		}

	}
}
