// Stand-in for the Utage novel-text asset (Utage): UguiNovelText is a UI Text; TextParser removes <tag> markup
// and puts the value of CallbackCalcExpression in place of <param=Name>.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Utage
{
	public class UguiNovelTextGenerator : MonoBehaviour
	{
		// How many characters are shown; -1 shows them all.
		public int LengthOfView = -1;
	}

	public class UguiNovelText : Text
	{
		public UguiNovelTextGenerator TextGenerator
		{
			get
			{
				var generator = GetComponent<UguiNovelTextGenerator>();
				return generator != null ? generator : gameObject.AddComponent<UguiNovelTextGenerator>();
			}
		}
	}

	public class TextParser
	{
		public static Func<string, object> CallbackCalcExpression;
		public static bool HelpText;

		public string OriginalText { get; private set; }
		public string NoneMetaString { get; private set; }

		public TextParser(string text, bool isParseParamOnly = false)
		{
			OriginalText = text ?? "";
			NoneMetaString = Parse(OriginalText);
		}

		static string Parse(string text)
		{
			var builder = new StringBuilder(text.Length);
			int i = 0;
			while (i < text.Length)
			{
				int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
				if (close < 0)
				{
					builder.Append(text[i]);
					i++;
					continue;
				}
				string tag = text.Substring(i + 1, close - i - 1);
				i = close + 1;
				int equals = tag.IndexOf('=');
				if (equals > 0 && tag.Substring(0, equals).Trim() == "param")
				{
					builder.Append(CalcExpression(tag.Substring(equals + 1).Trim()));
				}
			}
			return builder.ToString();
		}

		static string CalcExpression(string expression)
		{
			if (CallbackCalcExpression == null)
			{
				return expression;
			}
			object value = CallbackCalcExpression(expression);
			return value == null ? "" : value.ToString();
		}
	}

	public class TextData
	{
		public string OriginalText { get; private set; }
		public string NoneMetaString { get; private set; }

		public TextData(string text)
		{
			OriginalText = text;
			NoneMetaString = new TextParser(text).NoneMetaString;
		}

		public int Length
		{
			get { return NoneMetaString.Length; }
		}
	}
}
