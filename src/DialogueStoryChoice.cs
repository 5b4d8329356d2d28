/*
 * Builds a vertical list of choice buttons from the dialogue element's texts, sizes the window
 * around them, and drives a cursor over them with the confirm and cancel buttons, the vertical
 * axis and the mouse. Start runs Create before Initialize, because Initialize reads buttonList and
 * the button size that Create sets. At most ViewButtonMax buttons show at once, and past that the
 * whole button parent is shifted. currentIndex (the chosen button) and currentCursorIndex (its row
 * in the visible window) move together. Confirming or cancelling removes this dialogue from the
 * manager and passes the index, or -1 for cancel, on to the element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BRIMELIN {

public class DialogueStoryChoice : DialogueBase {
	// ボタンの数が最大表示数を越えたら、ボタン群そのものをスクロールさせている
	private static readonly int ViewButtonMax = 5;

	/// <summary>
	/// Extra size added to the button size so the cursor frame surrounds the button.
	/// </summary>
	private static readonly Vector2 AddSizeCursor = new Vector2(20.0f, 20.0f);

	[SerializeField]
	private Image windowUI = null;

	[SerializeField]
	private float windowSpaceHorizontal = 64.0f;

	[SerializeField]
	private float windowSpaceVertical = 64.0f;

	[SerializeField]
	private GameObject buttonPrefab = null;

	[SerializeField]
	private Transform buttonsParent = null;

	[SerializeField]
	private float buttonInterval = 32.0f;

	[SerializeField]
	private MenuCursorController cursor = null;

	/// <summary>
	/// Indexed by visible button count: n buttons use entry n-1, and larger counts use the last
	/// usable entry, which is never above ViewButtonMax-1.
	/// </summary>
	[SerializeField]
	private Vector2[] buttonSizeArray = null;

	private Vector2 buttonSize = Vector2.zero;

	private List<MenuChoiceButton> buttonList = new List<MenuChoiceButton>();

	/// <summary>
	/// Index into buttonList of the selected button.
	/// </summary>
	private int currentIndex;

	/// <summary>
	/// Row of the selected button inside the visible window, from 0 to the visible count minus 1.
	/// </summary>
	private int currentCursorIndex;

	private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

	// DialogueBaseのOnEnterButtonをオーバーライドする
	public override void OnEnterButton( int index ) {
		SingletonMonoBehaviour<DialogueManager>.Instance.RemoveDialogue( this );
		dialogueElement.OnEnterButton( index );
	}

	void Start() {
		Create();
		Initialize();

		SetSE();
		OpenSE();
	}

	void Update() {
		// Only the topmost Standard dialogue reads input, so a dialogue covered by another one
		// stays idle.
		if (SingletonMonoBehaviour<DialogueManager>.Instance.GetLastItemInList(DialogueManager.DialogType.Standard) != this) {
			return;
		}

		// Advanced every frame before PressedInterval is queried below.
		InputHelper.Vertical.Update();
		if (dialogueElement.EnableCancel && InputHelper.GetButtonDown(InputAlias.Cancel)) {
			this.OnEnterButton(-1);
			this.CloseSE();
		}
		else if (InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(this.currentIndex)) {
			this.OnEnterButton(this.currentIndex);
		}
		else if (InputHelper.Vertical.PressedInterval()) {
			var value = InputHelper.Vertical.Current;
			// Buttons are laid out top to bottom by index, so positive (up) input steps back one
			// and zero or negative input steps forward one.
			int sign = (value >= 0.0f) ? -1 : +1;
			this.UpdateCursor(sign);
		}
		else {
			var index = this.mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			// Hover moves the cursor by the difference, e.g. hovering index 4 while on 1 calls
			// UpdateCursor(3); negative results are ignored.
			if (0 <= index && index != this.currentIndex) {
				this.UpdateCursor(index - this.currentIndex);
			}
		}
	}

	void Initialize() {
		this.currentIndex = this.dialogueElement.DefaultIndex;

		this.currentCursorIndex = 0;
		int topIndex = this.currentIndex;
		// Example: 8 buttons with default 6 gives 6+5 > 8, so diff is 3, the cursor sits on row 3
		// and the top visible button is 3, showing buttons 3 to 7 with no empty rows. With 8
		// buttons and default 2, no branch applies: row 0, top button 2.
		if (topIndex + ViewButtonMax > this.buttonList.Count && ViewButtonMax < this.buttonList.Count) {
			// 最後の要素を表示している場合の背景ずれの修正
			int diff = topIndex + ViewButtonMax - this.buttonList.Count;
			this.currentCursorIndex = diff;
			topIndex -= diff;
		}
		else if (ViewButtonMax >= this.buttonList.Count) {
			// ボタン群をスクロールしない場合はカーソルだけを移動する
			this.currentCursorIndex = topIndex;
			topIndex = 0;
		}
		this.SetParentPos(topIndex);

		this.UpdateCursorPos();
	}

	void Create() {
		int buttonCount = this.dialogueElement.ButtonsText.Count;
		int buttonSizeCount = Mathf.Clamp(this.buttonSizeArray.Length, 0, ViewButtonMax);
		// Example with a five-entry size array: 3 buttons use index 2, and 7 buttons use index 4.
		int buttonSizeIndex = buttonCount >= buttonSizeCount ? buttonSizeCount - 1 : buttonCount - 1;
		this.buttonSize = this.buttonSizeArray[buttonSizeIndex];

		int viewButtonCount = Mathf.Clamp(buttonCount, 0, ViewButtonMax);
		float paddingTopY = this.buttonSize.y / 2.0f * ( viewButtonCount - 1 );
		float paddingInterval = this.buttonInterval / 2.0f * ( viewButtonCount - 1 );
		// The first button's y centres the visible block. For example, size.y 60, interval 32 and
		// 3 visible give 60 + 32 = 92, so the buttons sit at 92, 0 and -92.
		float firstButtonY = paddingTopY + paddingInterval;

		for ( int i = 0; i < buttonCount; i++ ) {
			GameObject gameObject = Instantiate<GameObject>( this.buttonPrefab, this.buttonsParent, false );

			Vector3 localPosition = gameObject.transform.localPosition;
			// Each button sits one pitch (height plus interval) below the previous one.
			localPosition.y = firstButtonY - ( this.buttonSize.y + this.buttonInterval ) * i;
			gameObject.transform.localPosition = localPosition;

			MenuChoiceButton component = gameObject.GetComponent<MenuChoiceButton>();
			component.SetFlameSize( this.buttonSize );

			string text = this.dialogueElement.ButtonsText[i];
			component.ButtonText.text = text;

			this.buttonList.Add( component );
		}

		if (this.mouseOverlapMenuCursorSelector == null) {
			this.mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
		}
		this.mouseOverlapMenuCursorSelector.Resize(this.buttonList.Count);
		for (int j = 0; j < this.buttonList.Count; j++) {
			// Each button gets a hover detector registered under its own index, so hover and
			// clicks are reported by index.
			var mom = this.buttonList[ j ].gameObject.AddComponent<MouseOverlapMenu>();
			this.mouseOverlapMenuCursorSelector.Add( mom, j );
		}

		float x = this.buttonSize.x + this.windowSpaceHorizontal * 2.0f;
		// Window height is twice the distance from the centre to the first button's top edge plus
		// the vertical margin, e.g. (92 + 30 + 64) * 2 = 372.
		float y = ( firstButtonY + this.buttonSize.y / 2.0f + this.windowSpaceVertical ) * 2.0f;
		this.windowUI.rectTransform.sizeDelta = new Vector2( x, y );

		this.SetCursorSize( this.buttonSize );
	}

	void SetCursorSize( Vector2 size ) {
		this.cursor.SetSize( size + DialogueStoryChoice.AddSizeCursor );
		this.cursor.CursorBack.rectTransform.sizeDelta = size;
	}

	void UpdateCursor( int sign ) {
		currentIndex += sign;
		currentCursorIndex += sign;

		// Number of visible rows: the smaller of ViewButtonMax and the button count.
		int buttonViewNumber = DialogueStoryChoice.ViewButtonMax <= buttonList.Count ? DialogueStoryChoice.ViewButtonMax : buttonList.Count;

		// The cursor moved above the top row. Past index 0 it either wraps to the last button,
		// with the parent scrolled to show the final rows, or stays at 0. Otherwise the list
		// scrolls so the new button becomes the top row.
		if (currentCursorIndex < 0) {
			if (currentIndex < 0) {
				if (IsLoopEnable(this.buttonList.Count)) {
					currentIndex = buttonList.Count - 1;
					currentCursorIndex = buttonViewNumber - 1;
					SetParentPos(buttonList.Count - buttonViewNumber);
				} else {
					currentIndex = 0;
					currentCursorIndex = 0;
				}
			} else {
				currentCursorIndex = 0;
				SetParentPos(currentIndex);
			}
		}
		else if (currentCursorIndex >= buttonViewNumber) {

			// The cursor moved below the bottom row. For example, with 8 buttons, moving down from
			// index 4 on row 4 gives index 5 and row 5. The row is then clamped to 4 and the top
			// button becomes 1. Past the last button the cursor wraps to the start or stays on the
			// last.
			if ( currentIndex >= buttonList.Count ) {
				if (IsLoopEnable(this.buttonList.Count)) {
					currentIndex = 0;
					currentCursorIndex = 0;
					SetParentPos(0);
				} else {
					currentIndex = buttonList.Count - 1;
					currentCursorIndex = buttonViewNumber - 1;
				}
			} else {
				currentCursorIndex = buttonViewNumber - 1;
				SetParentPos( currentIndex - (buttonViewNumber - 1) );
			}
		}
		UpdateCursorPos();
	}

	void UpdateCursorPos() {
		MenuChoiceButton component = this.buttonList[this.currentIndex];

		Vector3 position = component.transform.position;
		// The cursor follows the button's world position, and its back image is reparented under
		// the button so it moves with the button when the parent scrolls.
		this.cursor.SetPos( position, false );
		this.cursor.CursorBack.transform.SetParent( component.CursorBackParent, false );
		this.cursor.CursorBack.rectTransform.localPosition = Vector3.zero;
	}

	void SetParentPos( int topIndex ) {
		Vector3 localPosition = this.buttonsParent.localPosition;
		// Raising the parent one pitch per index puts button topIndex where button 0 started, e.g.
		// topIndex 3 with pitch 92 gives y 276.
		localPosition.y = (float)topIndex * ( this.buttonSize.y + this.buttonInterval );
		this.buttonsParent.localPosition = localPosition;
	}
}

} // namespace BRIMELIN
