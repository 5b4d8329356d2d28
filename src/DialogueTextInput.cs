/*
 * Shows a message, a text field with a live character count, and buttons for a text-input
 * dialogue. Start fetches the manager and creates the hover selector before Initialize, which
 * fills the field from the element's default text, limit and placeholder. Input is read only when
 * this is the topmost Standard dialogue, its show animation has finished, and the field is not
 * focused. Confirming copies the field text into the element's result object and removes the
 * dialogue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {

public class DialogueTextInput : DialogueBase {
	[SerializeField]
	private Text messageText = null;

	[SerializeField]
	private InputField inputField = null;

	[SerializeField]
	private Image image = null;

	[SerializeField]
	private RectTransform cursor = null;

	[SerializeField]
	private ColorButton[] buttons = null;

	[SerializeField]
	private Text characterLimitText = null;

	private DialogueManager dialogueManager;

	private DialogueElementTextInput element;

	private GUIAnimationController guiAnimationController;

	private bool isDone = false;

	private int currentIndex;

	private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

	// DialogueBaseのOnEnterButtonをオーバーライドする
	public override void OnEnterButton( int index ) {
		// Empty text is refused, so the dialogue cannot close through this path until something is
		// typed.
		if (inputField.text.Length == 0) {
			return;
		}

		// The element's result object must already exist, because the text is written into it
		// rather than returned.
		element.result.text = this.inputField.text;

		dialogueManager.RemoveDialogue( this );
		dialogueElement.OnEnterButton( index );
	}

	void Start() {
		this.dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
		mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();

		this.Initialize();

		this.guiAnimationController = base.GetComponent<GUIAnimationController>();

		inputField.ActivateInputField();

		this.SetSE();
		this.OpenSE();
	}

	void Update() {
		// Runs before the topmost check, so the counter stays current even while another dialogue
		// is on top.
		this.UpdateCharacterLimitText();

		if ( this.dialogueManager.GetLastItemInList( DialogueManager.DialogType.Standard ) != this ) {
			return;
		}

		if ( !this.guiAnimationController.IsAnimationFinished() ) {
			return;
		}

		if ( isDone ) {
			return;
		}

		// While the field has focus, a Decide press is not taken as confirming.
		if (inputField.isFocused) {
			return;
		}

		if ( InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(currentIndex) ) {

			if (inputField.text.Length > 0) {
				this.OnEnterButton( 0 );
				this.guiAnimationController.Hide( true );
			}
		}
	}

	void Initialize() {
		// The element must be a DialogueElementTextInput, since the message, limit, placeholder
		// and result are read from it.
		element = this.dialogueElement as DialogueElementTextInput;
		if ( messageText ) {
			this.messageText.text = element.MessageText;
		}

		mouseOverlapMenuCursorSelector.Resize(this.buttons.Length);
		for ( int i = 0; i < this.buttons.Length; i++ ) {
			// ButtonsText needs at least as many entries as there are buttons.
			this.buttons[ i ].SetText( element.ButtonsText[ i ] );
			var mom = this.buttons[ i ].GetComponentInChildren<MouseOverlapMenu>();
			mouseOverlapMenuCursorSelector.Add( mom, i );
		}

		inputField.text = element.defaultText;
		inputField.characterLimit = element.characterLimit;
		var text = inputField.placeholder as Text;
		text.text = element.placeHolderText;

		this.CursorUpdate();

		UpdateCharacterLimitText();
	}

	void CursorUpdate() {
		// The cursor is only ever placed on the first button.
		ColorButton currentButton = this.buttons[0];
		this.cursor.localPosition = currentButton.RectTransform.localPosition;
	}

	public void UpdateCharacterLimitText() {
		this.characterLimitText.text = string.Format( "{0}/{1}", inputField.text.Length, element.characterLimit );
	}
}

} // namespace BRIMELIN
