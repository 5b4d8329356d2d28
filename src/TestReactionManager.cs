/*
 * Start collects the TestReaction of each direct child, keyed by its GameObject. Each press of
 * reactKeyCode calls React on all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
	public class TestReactionManager : MonoBehaviour {
		[SerializeField]
		private KeyCode reactKeyCode = KeyCode.R;
		private Dictionary<GameObject, TestReaction> reactors;

		private void Start() {
			reactors = new Dictionary<GameObject, TestReaction>();
			foreach (Transform child in transform) {
				var go = child.gameObject;
				var reaction = go.GetComponent<TestReaction>();
				reactors.Add(go, reaction);
			}
		}

		private void Update() {
			// GetKeyDown is true only on the frame the key goes down, so holding the key reacts
			// once.
			if (!Input.GetKeyDown(reactKeyCode)) {
				return;
			}
			foreach (var reactor in reactors) {
				reactor.Value.React();
			}
		}
	}
}
