/*
 * Keeps track of which of the boy and girl characters is the player and which is the helper, swaps
 * the two, and saves and loads that pairing through ISavedataSerializer. NewGame sets the boy as
 * player and the girl as helper. OnSave writes only the two role slots into a
 * CharacterRollDefinerSavedata, and OnLoad reads them back. GetCharacterFromNpc reads the
 * Character from an NPC object and returns helperEntityCharacter in place of the current helper.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	public class CharacterRollDefiner : SingletonMonoBehaviour<CharacterRollDefiner>, ISavedataSerializer
	{
		/// <summary>
		/// playerCharacter and helperCharacter are the role slots that change; the other fields are
		/// fixed references that those slots point at.
		/// </summary>
		public Character playerCharacter;
		public Character helperCharacter;
		public Character dragonCharacter;
		public Character chefCharacter;
		public Character boyCharacter;
		public Character girlCharacter;
		public Character playerEntityCharacter;
		/// <summary>
		/// Returned by GetCharacterFromNpc in place of whatever GetHelper reports, and compared
		/// against in GetGameObject.
		/// </summary>
		public Character helperEntityCharacter;

		// プレイヤーが boy かどうか
		public bool IsPlayerBoy { get { return boyCharacter == playerCharacter; } }
		// ヘルパーが girl かどうか
		public bool IsHelperGirl { get { return girlCharacter == helperCharacter; } }

		/// <summary>
		/// プレイヤーを女子に変更して、ボーイをヘルパーにする
		/// </summary>
		public void SetPlayerGirl()
		{
			playerCharacter = girlCharacter;
			helperCharacter = boyCharacter;
		}

		/// <summary>
		/// ボーイをプレイヤーにして、ヘルパーを女子にする
		/// </summary>
		public void SetPlayerBoy()
		{
			playerCharacter = boyCharacter;
			helperCharacter = girlCharacter;
		}

		/// <summary>
		/// ヘルパーのデータを返す
		/// </summary>
		/// <returns></returns>
		public Character GetHelper()
		{
			// Works out the helper from IsPlayerBoy instead of reading helperCharacter, so a
			// player slot that holds anyone but the boy gives boyCharacter.
			return IsPlayerBoy ? girlCharacter : boyCharacter;
		}

		public GameObject GetGameObject (Character character)
		{
			if (character == helperEntityCharacter) 
			{
				return null;
			}

			return null;
		}

		/// <summary>
		/// 現在のプレイヤーの性別を入れ替える
		/// </summary>
		public void ChangePlayer()
		{
			// Any player other than the boy, an unset slot included, falls into the else branch
			// and becomes the boy.
			if (IsPlayerBoy) { SetPlayerGirl();}
			else { SetPlayerBoy();}
		}

		public void NewGame()
		{
			playerCharacter = boyCharacter;
			helperCharacter = girlCharacter;
		}

		#region savedata

		public Savedata OnSave()
		{
			var s = new CharacterRollDefinerSavedata();

			// Only the two role slots are persisted; the fixed character fields are left to their
			// scene values.
			Savedata.SaveReference(out s.playerCharacter, playerCharacter);
			Savedata.SaveReference(out s.helperCharacter, helperCharacter);

			return s;
		}

		public void OnLoad(Savedata ld)
		{
			// Expects the object OnSave built, which is the type GetSavedataType reports.
			var s = ld as CharacterRollDefinerSavedata;

			Savedata.LoadReference(out playerCharacter, s.playerCharacter);
			Savedata.LoadReference(out helperCharacter, s.helperCharacter);
		}

		public Type GetSavedataType()
		{
			return typeof(CharacterRollDefinerSavedata);
		}

		//生成したNPCからCharacterDataを探して返す
		public Character GetCharacterFromNpc(GameObject npcObject)
		{
			Character _character =null;

			Npc _npc = npcObject.GetComponent<Npc>();
			if (_npc != null) 
			{
				_character = _npc.character;
			} 
			else
			{
				ConversationActor _conversationActor = npcObject.GetComponent<ConversationActor>();
				_character = _conversationActor.character;
			}

			//パレードNPCではHelperEntityオブジェクトに変えているのでチェッカーとの比較を変える
			if(_character == GetHelper())
			{
				_character=helperEntityCharacter;
			}
			return _character;
		}

		#endregion
	}
}
