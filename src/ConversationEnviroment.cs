/*
 * Scene-wide singleton whose two text paths give every conversation the same character-name and
 * event NPC tables.
 */
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 会話で共通に使うテキストの場所
	/// </summary>
	public class ConversationEnviroment : SingletonMonoBehaviour<ConversationEnviroment>
	{
		public LocalizedTextPath charactorNames;	// キャラクター名のテキスト
		public LocalizedTextPath eventNpc;			// イベントNPC(交換など)のテキスト
	}
}
