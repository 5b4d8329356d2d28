/*
 * Each React call steps to the next clip in the child EventSceneAnimationChanger's BaseAnimations.
 * It plays that clip with the configured force, blend and loop flags and shows its name in
 * clipName.
 */
using UnityEngine;

namespace BRIMELIN {
	public class TestReactionAnimation : TestReaction {
		[SerializeField, ReadOnly]
        private string clipName = string.Empty;
		[SerializeField]
		private bool isForceAnimation = true;
		[SerializeField]
		private bool isBlendAnimation;
		[SerializeField]
		private bool isLoopAnimation = true;
		private EventSceneAnimationChanger animationChanger;
		private int index;

		protected override void Start() {
			animationChanger = GetComponentInChildren<EventSceneAnimationChanger>(); 
		}

		public override void React() {
			var animations = animationChanger.BaseAnimations;
			if (animations == null || animations.Length < 1) {
				return;
			}
			// Increments before wrapping, so with 3 clips successive calls play 1, 2, 0. A null
			// slot still consumes its turn.
			index = ++index % animations.Length;
			if (animations[index] == null) {
				return;
			}
			clipName = animations[index].name;
			animationChanger.ChangeAnimation(clipName, isForceAnimation, isBlendAnimation, isLoopAnimation, true);
		}
	}
}
