/*
 * Helpers for conversation actors. ChangePlayerHolder swaps the holder objects of the player and
 * the helper and snaps each one onto its new parent. StopEmotion and ClearEmotion find the emotion
 * effects that refer to a target and stop or clear them.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN
{
	public class ConversationService
	{
		public static void ChangePlayerHolder( ConversationActorPlayer player, ConversationActorHelper helper )
		{
			if( player == null || helper == null ) {
				return;
			}
			// Reparenting happens before the fields are swapped: the player's old holder moves
			// under the helper, and the helper's old holder moves under the player.
			player.holderObject.transform.parent = helper.gameObject.transform;
			helper.holderObject.transform.parent = player.transform;

			GameObject obj = player.holderObject;
			player.holderObject = helper.holderObject;
			helper.holderObject = obj;

			// Setting parent keeps the world pose, so each holder is moved onto its new parent
			// explicitly, with zero local rotation.
			player.holderObject.transform.position = player.holderObject.transform.parent.position;
			player.holderObject.transform.localRotation = Quaternion.identity;
			helper.holderObject.transform.position = helper.holderObject.transform.parent.position;
			helper.holderObject.transform.localRotation = Quaternion.identity;
		}

		public static void StopEmotion( GameObject target )
		{
			if( target == null ) {
				return;
			}

			if( target.transform.parent == null ) {
				return;
			}
			
			// The search starts at the target's parent, so it covers the parent, the target and
			// the target's siblings. By default, inactive objects are skipped.
			EmotionEffectEntity[] numbers = target.transform.parent.GetComponentsInChildren<EmotionEffectEntity>();
			foreach( EmotionEffectEntity number in numbers ) {
				if( number.ReferenceObj == target ) {
					number.Stop();
				}
			}
		}

		public static void ClearEmotion( GameObject target )
		{
			if( target == null ) {
				return;
			}

			if( target.transform.parent == null ) {
				return;
			}

			// Same search as StopEmotion but calls Clear; StartConversation uses this for
			// non-story talks.
			EmotionEffectEntity[] numbers = target.transform.parent.GetComponentsInChildren<EmotionEffectEntity>();
			foreach( EmotionEffectEntity number in numbers ) {
				if( number.ReferenceObj == target ) {
					number.Clear();
				}
			}
		}
	}
}
