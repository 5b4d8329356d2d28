/*
 * Turns a requested animation name into the name of a matching clip in an array. The overloads can
 * take the array from an EventSceneAnimationChanger's BaseAnimations. An empty string means no
 * clip matched.
 */
using UnityEngine;

namespace BRIMELIN {
	public class AnimationNameHelper {
		public static string ToClipName(AnimationClip[] animations, string name, bool isWarning = true) {
			var clipName = FindClipName(animations, name);
			return clipName;
		}

		public static string FindClipName(AnimationClip[] animations, string name) {
			bool isFirstAtMark = name.StartsWith("@");
			foreach (var clip in animations) {
				if (clip == null) {
					continue;
				}
				// Because && binds tighter than ||, a name starting with "@" matches any clip
				// whose name ends with it (for example, "@Sit" matches "Chara@Sit"). Any name also
				// matches on exact equality. Null slots are skipped.
				if (isFirstAtMark && clip.name.EndsWith(name) || clip.name == name) {
					return clip.name;
				}
			}
			return string.Empty;
		}

		public static string ToClipName(EventSceneAnimationChanger animationChanger, string name, bool isWarning = true) {
			if (animationChanger == null) {
				return string.Empty;
			}
			var animations = animationChanger.BaseAnimations;
			return ToClipName(animations, name, isWarning);
		}

		public static bool TryToClipName(out string clipName, EventSceneAnimationChanger animationChanger, string name) {
			var animations = animationChanger.BaseAnimations;
			clipName = ToClipName(animations, name, false);
			return !string.IsNullOrEmpty(clipName);
		}
	}
}
