/*
 * Drives a test character from a trigger volume. Start puts the assigned changer into idle with
 * the default face and eye and finds the player's own changer by child path. Entering the trigger
 * plays a random walk or stand-talk with a panic emotion and flags the player's Animator as being
 * in an event; leaving restores idle, face and eye and clears the flag.
 */
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// EventSceneAnimationChangerテスト.
	/// </summary>
	public class FieldActionTestEventAnimationSetter : MonoBehaviour {
		[SerializeField] private EventSceneAnimationChanger changer;
		[SerializeField] private GameObject player;
		private EventSceneAnimationChanger playerAnimationChanger;

		private void Start() {
			changer.ChangeAnimation( "Chara01@Idle01", true );
			changer.ChangeFace( "ComFace@DefaultOn" );
			changer.ChangeEye( "ComEye@Default" );
			// The path is fixed, so the player's hierarchy must contain exactly this child for the
			// lookup to find a changer.
			playerAnimationChanger = player.transform.FindChild( "Chara01_01Holder/Chara01_01" ).GetComponent<EventSceneAnimationChanger>();
		}

		private void OnTriggerEnter( Collider other ) {
			// The integer Random.Range excludes its upper bound, so this yields 0 or 1 with even
			// odds.
			if ( Random.Range( 0, 2 ) == 0 ) {
				changer.ChangeAnimation( "Chara01@Walk", true, true, true, true, -1 );
			}
			else {
				changer.ChangeAnimation( "Chara01@StandTalk", false, false, true, true, -1 );
			}
			changer.ChangeEmotion( "Panic" );
			player.GetComponent<Animator>().SetBool( "IsEvent", true );
			playerAnimationChanger.ChangeAnimation( "Chara01@StandTalk", true, false, true, true, -1 );
		}

		/// <summary>
		/// Only the character's changer and the Animator flag are reset here; the player's changer
		/// keeps the animation set on entry.
		/// </summary>
		private void OnTriggerExit( Collider other ) {
			changer.ChangeAnimation( "Chara01@Idle01", false, false, true, true, -1 );
			changer.ChangeFace( "ComFace@DefaultOn" );
			changer.ChangeEye( "ComEye@Default" );
			player.GetComponent<Animator>().SetBool( "IsEvent", false );
		}
	}
}
