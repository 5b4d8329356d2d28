/*
 * Cycles a character through stand, sit, two eat animations and drink, one step per React call.
 * Clip names are resolved once in Start. Leaving Stand saves the current pose and snaps the object
 * to sitAttachPoint plus a ChairOffsetHelper offset. Leaving Drink restores the saved pose before
 * wrapping back to Stand.
 */
using UnityEngine;

namespace BRIMELIN {
	public class TestReactionSit : TestReaction {
		private enum State {
			Stand,
			Sit,
			Eat01,
			Eat02,
			Drink,
			Num,
		};
		/// <summary>
		/// Indexed by (int)State, so the order must match the State enum.
		/// </summary>
		private readonly static string[] animationNames
			= new string[((int)State.Num)] {
				"@Idle01",
				"@Sit",
				"@Eat01",
				"@Eat02",
				"@Drink"
			};
		
		[SerializeField]
		private bool isForceAnimation = true;
		[SerializeField]
		private bool isBlendAnimation;
		[SerializeField]
		private bool isLoopAnimation = true;
		[SerializeField]
		private Transform sitAttachPoint;

		private State state;
		private EventSceneAnimationChanger animationChanger;
		private string[] clipNames;
		private ChairOffsetHelper offsetHelper;
		private Vector3 defaultPosition = Vector3.zero;
		private Vector3 defaultRotation = Vector3.zero;

		protected override void Start() {
			animationChanger = GetComponentInChildren<EventSceneAnimationChanger>();
			offsetHelper = GetComponent<ChairOffsetHelper>();
			clipNames = new string[(int)State.Num];
			for (int i = 0; i < clipNames.Length; i++) {
				clipNames[i] = AnimationNameHelper.ToClipName(animationChanger, animationNames[i], true);
			}
		}

		public override void React() {
			// Acts on the state being left, before it advances.
			switch(state) {
				case State.Stand: {
					defaultPosition = transform.position;
					defaultRotation = transform.eulerAngles;
					var offset = offsetHelper.Offset(sitAttachPoint.rotation);
					transform.position = sitAttachPoint.position + offset;
					transform.rotation = sitAttachPoint.rotation;
					break;
				}

				case State.Drink: {
					transform.position = defaultPosition;
					transform.eulerAngles = defaultRotation;
					break;
				}
			}

			// Wraps modulo Num (5): Drink (4) goes back to Stand (0).
			state = (State)(((int)state + 1) % (int)State.Num);
			var clipName = clipNames[(int)state];
			// A name that failed to resolve leaves the current animation playing.
			if (clipName != string.Empty) {
				animationChanger.ChangeAnimation(clipName, isForceAnimation, isBlendAnimation, isLoopAnimation, true);
			}
			
		}
	}
}
