/*
 * Shows a vertical list of choice buttons built at runtime from the element's button texts, moves
 * a selection cursor with vertical input or the mouse, and reports the chosen index to the
 * element's callback. Start runs Initialize first, which sets the sprite, sizes the box and
 * creates the buttons, and only then handles the scroll arrows, because the button count decides
 * whether they are shown. Each frame Update acts only while this box is the last Standard dialogue
 * in the manager. It changes currentIndex and then calls CursorUpdate, which highlights the
 * button, calls Scroll to keep the selection inside the visible window of dialogueMax rows, and
 * places the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>ダイアログボックス</summary>
	public class DialogueBox : DialogueBase
	{
		/// <summary>
		/// When assigned, buttons are spaced from the background's current height below the
		/// message; when null, SetSize fits the background and scroll view to the buttons instead.
		/// </summary>
		[SerializeField]
		private Text messageText;

		[SerializeField]
		private RectTransform cursor;

		[SerializeField]
		private Image backGround;

		[SerializeField]
		private RectTransform scrollView;

		/// <summary>
		/// Parent of the created buttons; Scroll moves it vertically to bring hidden rows into the
		/// scroll view.
		/// </summary>
		[SerializeField]
		private RectTransform contentsParent;

		[SerializeField]
		private VerticalLayoutGroup layoutGroup;

		[SerializeField]
		private RectTransform upScroll;

		[SerializeField]
		private RectTransform downScroll;

		/// <summary>
		/// Picked by button index modulo the array length, so with two prefabs they alternate.
		/// </summary>
		[SerializeField]
		private GameObject[] buttonPrefabs;

		/// <summary>
		/// Searched by name against the element's SpriteName; the first entry is used when that
		/// name is empty.
		/// </summary>
		[SerializeField]
		private Sprite[] windowSprites;

		/// <summary>
		/// Most rows visible at once; having more buttons than this turns on scrolling and the
		/// arrows.
		/// </summary>
		[SerializeField]
		private int dialogueMax = 3;

		private DialogueManager dialogueManager;
		private ColorButton[] buttons;
		private Image upScrollImage;
		private Image downScrollImage;
		private int currentIndex;
		/// <summary>
		/// Row of the selection within the visible window, kept in 0 to dialogueMax-1 while
		/// scrolling.
		/// </summary>
		private int cursorIndex;
		/// <summary>
		/// One row's scroll step is buttonHeight plus the layout group's spacing.
		/// </summary>
		private const float buttonHeight = 82f;
		private const float animMoveTime = 0.3f;
		private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

		public override void OnEnterButton(int index)
		{
			// The box is removed before the element's callback runs, and that callback clears
			// itself after one call; an index of -1 means cancel.
			dialogueManager.RemoveDialogue(this);
			dialogueElement.OnEnterButton(index);
		}

		private void Start()
		{
			dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;

			Initialize();
			// Arrows stay hidden when every button fits; otherwise their Images are cached so
			// Scroll can toggle them.
			if (upScroll && downScroll)
			{
				if (buttons.Length <= dialogueMax)
				{
					// アクティブオフ
					upScroll.gameObject.SetActive(false);
					downScroll.gameObject.SetActive(false);
				}
				else
				{
					// Image 取得
					upScrollImage = upScroll.GetComponentInChildren<Image>();
					downScrollImage = downScroll.GetComponentInChildren<Image>();
				}
			}
			// A sign of 0 leaves cursorIndex unchanged and only highlights and places the cursor
			// on the default button.
			CursorUpdate(0, false);

			OpenSE();
		}

		private void Update()
		{
			// Only the most recently registered Standard dialogue reacts to input.
			if (dialogueManager.GetLastItemInList(DialogueManager.DialogType.Standard) != this)
			{
				return;
			}
			InputHelper.Vertical.Update();

			if (!CheckIsDownVertical())
			{
				return;
			}
			// Cancel, the element's extra cancel key and decide are checked in that order, so only
			// one can fire per frame; both cancel paths report -1.
			if (dialogueElement.EnableCancel && InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				OnEnterButton(-1);
				CloseSE();
			}
			else if (!string.IsNullOrEmpty(dialogueElement.AdditionalCancelKey) &&
				InputHelper.GetButtonDown(dialogueElement.AdditionalCancelKey))
			{
				OnEnterButton(-1);
				CloseSE();
			}
			else if (InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(currentIndex))
			{
				OnEnterButton(currentIndex);
				if (dialogueElement.IsPlayDecideSE)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
				}
			}
			else if (InputHelper.Vertical.PressedInterval())
			{
				float vertical = InputHelper.Vertical.Current;
				// A non-negative vertical value lowers the index. Example with 4 buttons at index
				// 0 and up pressed: looping gives (-1+4)%4 = 3, while clamping keeps 0.
				int sign = vertical >= 0 ? -1 : 1;
				currentIndex += sign;
				if (IsLoopEnable(buttons.Length))
				{
					currentIndex = (currentIndex + buttons.Length) % buttons.Length;
				}
				else
				{
					currentIndex = Mathf.Clamp(currentIndex, 0, buttons.Length - 1);
				}

				CursorUpdate(sign, false);

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}

			// Hover is checked every frame, even after a key move. The index difference is passed
			// as the sign, so Scroll shifts cursorIndex by that many rows.
			int newMouseOverlapCursorIndex = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			if ((newMouseOverlapCursorIndex >= 0) && (newMouseOverlapCursorIndex != currentIndex))
			{
				int sign = newMouseOverlapCursorIndex - currentIndex;
				currentIndex = newMouseOverlapCursorIndex;
				CursorUpdate(sign, false);
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
		}

		private void Initialize()
		{
			// DefaultIndex must be a valid button index, since CursorUpdate reads
			// buttons[currentIndex].
			currentIndex = dialogueElement.DefaultIndex;
			SetWindowSprite();

			float backgroundHeight = backGround.rectTransform.sizeDelta.y;
			float createButtonInterval;
			float createButtonPosY;
			// With a message, the first button sits 30 units below the centre and the rest follow
			// a fifth of the background height apart.
			if (messageText)
			{
				messageText.text = dialogueElement.MessageText;
				createButtonInterval = backgroundHeight / 5f;
				createButtonPosY = -30f;
			}
			else
			{
				// SetSize changes the background height, so it is read again. Example with 3
				// buttons and spacing 10: height 3*82+2*10+96 = 362, interval 362/4 = 90.5, first
				// button at 181-90.5 = 90.5, then 0 and -90.5.
				SetSize();
				backgroundHeight = backGround.rectTransform.sizeDelta.y;
				createButtonInterval = backgroundHeight / (dialogueElement.ButtonsText.Count + 1);
				createButtonPosY = backgroundHeight / 2f - createButtonInterval;
			}

			CreateButtons(createButtonPosY, createButtonInterval);
			transform.localPosition = dialogueElement.DialoguePosition;
		}

		private void SetWindowSprite()
		{
			// When no sprite name matches, the background keeps whatever sprite it already had.
			if (dialogueElement.SpriteName == string.Empty)
			{
				backGround.sprite = windowSprites[0];
			}
			else
			{
				foreach (var sprite in windowSprites)
				{
					if (sprite.name == dialogueElement.SpriteName)
					{
						backGround.sprite = sprite;
						break;
					}
				}
			}
		}

		private void SetSize()
		{
			float layoutSpacing = layoutGroup.spacing;
			var scrollViewSizeDelta = scrollView.sizeDelta;
			// Sizing covers at most dialogueMax rows, and the rest are reached by scrolling.
			// Example: 5 buttons, dialogueMax 3 and spacing 10 give 3*82+2*10 = 266.
			var count = dialogueElement.ButtonsText.Count <= dialogueMax ? dialogueElement.ButtonsText.Count : dialogueMax;
			float createdHeight = (count) * buttonHeight + ((count) - 1) * layoutSpacing;

			scrollViewSizeDelta.y = createdHeight;
			scrollView.sizeDelta = scrollViewSizeDelta;

			const float marginY = 96f;
			var backGroundSizeDelta = backGround.rectTransform.sizeDelta;
			backGroundSizeDelta.y = createdHeight + marginY;
			backGround.rectTransform.sizeDelta = backGroundSizeDelta;

			// The arrows are pushed out by half the scroll view height from their prefab
			// positions; each call adds to the offset again.
			var pos = upScroll.localPosition;
			pos.y += scrollView.sizeDelta.y / 2f;
			upScroll.localPosition = pos;

			pos = downScroll.localPosition;
			pos.y -= scrollView.sizeDelta.y / 2f;
			downScroll.localPosition = pos;
		}

		private void CreateButtons(float createPosY, float interval)
		{
			int count = dialogueElement.ButtonsText.Count;
			buttons = new ColorButton[count];

			if (mouseOverlapMenuCursorSelector == null)
			{
				mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			}
			// The selector is sized to the button count before each button is registered under its
			// index.
			mouseOverlapMenuCursorSelector.Resize(count);

			for (int i = 0; i < count; i++)
			{
				int index = i % buttonPrefabs.Length;
				var instance = Instantiate(buttonPrefabs[index]);
				instance.transform.SetParent(contentsParent.transform, false);

				// PosY 調整
				var buttonLocalPosition = instance.transform.localPosition;
				// Buttons step downward by interval, starting at createPosY.
				buttonLocalPosition.y = createPosY - interval * i;
				instance.transform.localPosition = buttonLocalPosition;

				buttons[i] = instance.GetComponent<ColorButton>();
				buttons[i].SetText(dialogueElement.ButtonsText[i]);

				MouseOverlapMenu mouseOverlapMenu = instance.GetComponentInChildren<MouseOverlapMenu>();

				mouseOverlapMenuCursorSelector.Add(mouseOverlapMenu, i);
			}
			// Forcing the canvas update makes the button positions read right afterwards in
			// CursorUpdate current.
			Canvas.ForceUpdateCanvases();
		}

		private void CursorUpdate(int sign, bool isAnim)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Select(i == currentIndex);
			}

			Scroll(sign);
			if (messageText)
			{
				if (cursor)
				{
					var pos = cursor.localPosition;
					// With a message, the cursor copies the selected button's y directly.
					pos.y = buttons[currentIndex].RectTransform.localPosition.y;

					CursorMove(pos, isAnim);
				}
			}
			else
			{
				if (cursor)
				{
					var targetPos = contentsParent.localPosition;
					float height = scrollView.sizeDelta.y;
					var pos = cursor.localPosition;
					// Without a message, the button's y inside the content is shifted by the
					// content's scroll offset and by half the scroll view height.
					pos.y = targetPos.y + ((height) / 2) + buttons[currentIndex].RectTransform.localPosition.y;

					CursorMove(pos, isAnim);
				}
			}
		}

		private void CursorMove(Vector3 targetPos, bool isAnim)
		{
			if (isAnim)
			{
				// The tween runs in local space for animMoveTime seconds with easeOutQuart, and it
				// ignores the time scale while the game is paused.
				iTween.MoveTo(cursor.gameObject, iTween.Hash(
					"position", targetPos,
					"time", animMoveTime,
					"easetype", iTween.EaseType.easeOutQuart,
					"islocal", true,
					"ignoretimescale", PauseManager.IsPaused
				));
			}
			else
			{
				cursor.localPosition = targetPos;
			}
		}

		private void Scroll(int sign)
		{
			cursorIndex += sign;
			// With few buttons or a message, cursorIndex just wraps and nothing scrolls.
			if (buttons.Length <= dialogueMax || messageText)
			{
				cursorIndex = (cursorIndex + buttons.Length) % buttons.Length;
			}
			else
			{
				// Scroll Image On/Off
				bool isUp = currentIndex != 0;
				bool isDown = currentIndex != buttons.Length - 1;

				upScrollImage.enabled = isUp;
				downScrollImage.enabled = isDown;

				// Scroll
				if (cursorIndex >= dialogueMax)
				{
					var pos = contentsParent.localPosition;
					if (currentIndex == 0)
					{
						cursorIndex = 0;
						pos.y = 0;
					}
					else
					{
						cursorIndex = dialogueMax - 1;
						pos.y = pos.y + (buttonHeight + layoutGroup.spacing);
					}
					contentsParent.localPosition = pos;
				}
				else if (cursorIndex < 0)
				{
					var pos = contentsParent.localPosition;
					// Stepping above the window's top either wrapped to the last button, which
					// scrolls to the end, or moves the content down one row. Example: 5 buttons
					// with dialogueMax 3 place the content at 92*2 = 184.
					if (currentIndex == buttons.Length - 1)
					{
						cursorIndex = dialogueMax - 1;
						pos.y = (buttonHeight + layoutGroup.spacing) * (buttons.Length - dialogueMax);
					}
					else
					{
						cursorIndex = 0;
						pos.y = pos.y - (buttonHeight + layoutGroup.spacing);
					}
					contentsParent.localPosition = pos;
				}
			}
		}

	}
}
