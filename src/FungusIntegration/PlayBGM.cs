/*
 * Fungus command that switches the looping BGM to the chosen key, or stops it for __NONE__.
 */
using System;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	[CommandInfo("BRIMELIN",
				 "PlayBGM",
				 "BGMを再生する")]
	public class PlayBGM : Command
	{
		public BGMKeyName key = BGMKeyName.__NONE__;

		public override void OnEnter()
		{
			// __NONE__は曲を止める(BGMPlayer.Key.kNone)
			BGMPlayer.Key playerKey = BGMPlayer.Key.kNone;
			if (key != BGMKeyName.__NONE__)
			{
				// The BGMPlayer.Key member is found by name with a k prefix; Enum.Parse throws if
				// none matches.
				playerKey = (BGMPlayer.Key)Enum.Parse(typeof(BGMPlayer.Key), "k" + key.ToString());
			}
			// 他の曲の切り替えと同じフェード
			SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(playerKey, true, 0.5f, 0.7f);
			// Continues at once, without waiting for the fade.
			Continue();
		}

		public override string GetSummary()
		{
			return key.ToString();
		}
	}
}
