/*
 * Shows a message with a fixed row of buttons assigned in the prefab, moves the selection with
 * horizontal input or mouse hover, and reports the choice after an optional hide animation. Start
 * sets up the texts and mouse detection, starts the DialogWait coroutine with the element's wait
 * time and calls PlayerControll(false). Update ignores input until this is the last Standard
 * dialogue, isReady is set and no animation is playing. OnEnterButton stores the index and either
 * finishes at once or hides first. OnHideComplete then calls PlayerControll(true), removes the box
 * and invokes the element's callback with the stored index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>ダイアログボックス（横並び）</summary>
	public class DialogueBoxHorizontal : DialogueBase
	{
		[SerializeField]
		private Text messageText;

		[SerializeField]
		private Image backGround;

		[SerializeField]
		private RectTransform cursor;

		[SerializeField]
		private ColorButton[] buttons;

		[SerializeField]
		private GUIAnimationController animController;

		private DialogueManager dialogueManager;
		private int currentIndex;
		private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;  // カーソルを動かさない訓練施設のダイアログ用にマウスでもボタン判定できるように

		// ========================
		// public methods
		// ========================

		public void OnHideComplete()
		{
			PlayerControll(true);
			dialogueManager.RemoveDialogue(this);
			dialogueElement.OnEnterButton(currentIndex);
		}

		// ========================
		// private methods
		// ========================

		private void Start()
		{
			dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
			mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();

			Initialize();
			float waitTime = dialogueElement.WatiTime;
			// The coroutine is started by its name, so it must keep the name DialogWait.
			StartCoroutine("DialogWait", waitTime);
			PlayerControll(false);

			SetSE();
			OpenSE();
		}

		private void Update()
		{
			if (dialogueManager.GetLastItemInList(DialogueManager.DialogType.Standard) != this)
			{
				return;
			}
			if (!isReady)
			{
				return;
			}

			// Blocking input while an animation plays keeps a second decide from firing during the
			// hide animation.
			if (IsPlayingAnim())
			{
				return;
			}

			InputHelper.Horizontal.Update();

			float horizontal;
			int sign;

			if (dialogueElement.EnableCancel && InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				OnEnterButton(-1);
				CloseSE();
				// Returning here skips the mouse hover check on the frame the box closes.
				return;
			}
			else if (InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(currentIndex))
			{
				OnEnterButton(currentIndex);
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
				return;
			}
			else if (InputHelper.Horizontal.PressedInterval())
			{
				horizontal = InputHelper.Horizontal.Current;
				// A non-negative horizontal value lowers the index, always wrapping. With 2
				// buttons at index 0, -1 becomes (-1+2)%2 = 1.
				sign = horizontal >= 0 ? -1 : 1;
				currentIndex += sign;
				currentIndex = (currentIndex + buttons.Length) % buttons.Length;

				this.CursorUpdate();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}

			int newMouseOverlapCursorIndex = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			if ((newMouseOverlapCursorIndex >= 0) && (newMouseOverlapCursorIndex != currentIndex))
			{
				currentIndex = newMouseOverlapCursorIndex;
				this.CursorUpdate();
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
		}

		private void Initialize()
		{
			currentIndex = dialogueElement.DefaultIndex;

			messageText.text = dialogueElement.MessageText;
			mouseOverlapMenuCursorSelector.Resize(buttons.Length);
			for (int i = 0; i < buttons.Length; i++)
			{
				// ButtonsText needs at least as many entries as the prefab has buttons.
				buttons[i].SetText(dialogueElement.ButtonsText[i]);

				MouseOverlapMenu mouseOverlapMenu = buttons[i].GetComponentInChildren<MouseOverlapMenu>();
				mouseOverlapMenuCursorSelector.Add(mouseOverlapMenu, i);
			}
			this.CursorUpdate();
		}

		public override void OnEnterButton(int index)
		{
			// Holds -1 on cancel until OnHideComplete hands it to the callback.
			currentIndex = index;

			if (animController == null)
			{
				OnHideComplete();
			}
			else
			{
				animController.Hide( true );
			}
		}

		private void CursorUpdate()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Select(i == currentIndex);
			}

			var targetButton = buttons[currentIndex];
			cursor.localPosition = targetButton.RectTransform.localPosition;
		}

		private bool IsPlayingAnim()
		{
			if (animController == null)
			{
				return false;
			}

			return !animController.IsAnimationFinished();
		}
	}
}
