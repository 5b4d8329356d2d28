/*
 * Exposes a choice button's label and the transform that the menu cursor's back image is parented
 * to, and resizes the button frame; DialogueStoryChoice sets all three on each button it creates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
public class MenuChoiceButton : MonoBehaviour {
	[SerializeField]
	private Image buttonFlame = null;

	[SerializeField]
	private Text buttonText = null;

	[SerializeField]
	private Transform cursorBackParent = null;

	public Text ButtonText {
		get {
			return this.buttonText;
		}
	}

	public Transform CursorBackParent {
		get {
			return this.cursorBackParent;
		}
	}

	public void SetFlameSize( Vector2 size ) {
		this.buttonFlame.rectTransform.sizeDelta = size;
	}
}

} // namespace BRIMELIN
