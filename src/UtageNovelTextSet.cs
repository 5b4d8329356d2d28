/*
 * PlayMaker action that, on its first update, puts a message into a Utage UguiNovelText, reports
 * the message length as counted by TextData, sets how many characters the text generator shows and
 * marks the component dirty, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Utage;
using BRIMELIN;

namespace BRIMELIN
{
	[ActionCategory("Utage")]
	[Tooltip("Utage NovelTextSet")]
	public class UtageNovelTextSet : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(UguiNovelText))]
		public FsmObject text;

		public FsmString message;

		public FsmInt resultTextLength;

		/// <summary>
		/// Initialized to -1, and that value is passed straight to the generator unless the state
		/// overrides it.
		/// </summary>
		public FsmInt LengthOfView = -1;

		public override void Reset ()
		{
		}

		public override void OnEnter ()
		{
		}

		public override void OnUpdate ()
		{
			// A direct cast: a non-UguiNovelText object throws here, while an unset one gives null
			// and fails on the next line.
			var t = (UguiNovelText) text.Value;
			t.text = string.Empty;
			t.text = message.Value;
			// The reported length is TextData's count, not message.Value.Length.
			resultTextLength.Value = new TextData( message.Value ).Length;

            //	_TextGenerator().LengthOfViewの値を更新
            t.TextGenerator.LengthOfView = LengthOfView.Value;

			t.SetAllDirty();   //	parse()→updateText()だけだと表示が更新されないのでDirtyにする
			Finish ();
		}
	}
}
