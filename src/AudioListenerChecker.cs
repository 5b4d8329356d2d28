/*
 * Registers this object's AudioListener with the AudioListenerManager singleton so the manager can
 * enable only the highest-priority listener. If the manager does not exist at Start, registration
 * is deferred and retried every Update until it appears. OnDestroy unregisters.
 */
using UnityEngine;

namespace BRIMELIN {
	public class AudioListenerChecker : MonoBehaviour {
		[SerializeField]
		private int priority;

		private AudioListener audioListener;
		private bool addRequest;
		public int Priority { get { return priority;} }

		public void ActivateAudioListener(bool b) {
			audioListener.enabled = b;
		}

		private void Start() {
			// The manager calls ActivateAudioListener only after registration, so this lookup must
			// have run first.
			audioListener = GetComponent<AudioListener>();
			if (AudioListenerManager.CheckInstance) {
				AudioListenerManager.Instance.AddChecker(this);
			}
			else {
				addRequest = true;
			}
		}

		private void Update() {
			if (addRequest && AudioListenerManager.CheckInstance) {
				AudioListenerManager.Instance.AddChecker(this);
				addRequest = false;
			}
		}

		private void OnDestroy() {
			if (AudioListenerManager.CheckInstance) {
				AudioListenerManager.Instance.RemoveChecker(this);
			}
		}
	}
}
