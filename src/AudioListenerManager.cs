/*
 * Keeps the registered checkers and re-chooses the active listener after every add or remove. With
 * no checkers left, the listeners keep their current states.
 */
using System.Collections.Generic;

namespace BRIMELIN {
	public class AudioListenerManager : SingletonMonoBehaviour<AudioListenerManager> {
		private List<AudioListenerChecker> checkers = new List<AudioListenerChecker>();

		public void AddChecker(AudioListenerChecker checker) {
			checkers.Add(checker);
			ChooseAudioListener();
		}

		public void RemoveChecker(AudioListenerChecker checker) {
			checkers.Remove(checker);
			ChooseAudioListener();
		}

		private void ChooseAudioListener() {
			if (checkers.Count == 0) {
				return;
			}
			int maxIndex = 0;
			for(int i = 0; i < checkers.Count; i++) {
				// Every listener is switched off first, so at most one ends up enabled. Strict >
				// keeps the earliest registered checker on a priority tie.
				checkers[i].ActivateAudioListener(false);
				if (i != maxIndex && checkers[i].Priority > checkers[maxIndex].Priority) {
					maxIndex = i;
				}
			}
			checkers[maxIndex].ActivateAudioListener(true);
		}
	}
}
