/*
 * Makes an on-screen button feed named input actions to the ButtonClickToInputReplacer singleton,
 * so clicking, pressing, holding or releasing it stands in for a key. Each frame it pulses its
 * scale while hovered and forwards pointer down, held and up events for whichever flags are on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	[DefaultExecutionOrder(-1)]
	public class InputKeyButton : MouseOverlapMenu
	{
		[SerializeField]
		private string actionName;

		private float size;

		[SerializeField]
		private bool clickToKeyDownInput = true;

		[SerializeField]
		private bool pushToKeyPressedInput;

		[SerializeField]
		private bool downToKeyDownInput;

		[SerializeField]
		private bool upToKeyUpInput;

		private bool pageButton;

		private Image image;

		private void Start()
		{
			// Page buttons are singled out so Update can skip them entirely while their image is
			// hidden.
			if (actionName == InputAlias.PageRight || actionName == InputAlias.PageLeft)
			{
				pageButton = true;
			}
			image = GetComponent<Image>();
		}

		public void SetAction(string action)
		{
			actionName = action;
		}

		/// <summary>
		/// Sets the three pointer-driven flags; the click flag stays as it is.
		/// </summary>
		public void SetInput(bool down, bool press, bool up)
		{
			DownToKeyDownInput = down;
			PushToKeyPressedInput = press;
			UpToKeyUpInput = up;
		}

		public bool ClickToKeyDownInput
		{
			get
			{
				return clickToKeyDownInput;
			}
			set
			{
				clickToKeyDownInput = value;
			}
		}

		public bool DownToKeyDownInput
		{
			get
			{
				return downToKeyDownInput;
			}
			set
			{
				downToKeyDownInput = value;
			}
		}

		public bool PushToKeyPressedInput
		{
			get
			{
				return pushToKeyPressedInput;
			}
			set
			{
				pushToKeyPressedInput = value;
			}
		}

		public bool UpToKeyUpInput
		{
			get
			{
				return upToKeyUpInput;
			}
			set
			{
				upToKeyUpInput = value;
			}
		}

		protected override void OnClick()
		{
			if (ClickToKeyDownInput)
			{
				SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.OnButtonDown(actionName);
			}
		}

		protected override void Update()
		{
			if (!image.enabled && pageButton)
			{
				return;
			}
			base.Update();
			if (PointerOverlaped && image.enabled)
			{
				size += Time.unscaledDeltaTime;
				// PingPong bounces between 0 and 0.3, so the scale runs from 1 to 1.06: at size
				// 0.15 or 0.45 it is 1.03. Unscaled time keeps it moving when timeScale is 0.
				float num = Mathf.Lerp(1f, 1.2f, Mathf.PingPong(size, 0.3f));
				base.transform.localScale = new Vector3(num, num, base.transform.localScale.z);
			}
			else
			{
				// Leaving hover resets both scale and phase, so the next pulse starts at 1.
				base.transform.localScale = new Vector3(1f, 1f, base.transform.localScale.z);
				size = 0f;
			}
			if (DownToKeyDownInput && PointerDown)
			{
				SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.OnButtonDown(actionName);
			}
			if (PushToKeyPressedInput && PointerPush)
			{
				SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.OnButtonPressed(actionName);
			}
			if (upToKeyUpInput && PointerUp)
			{
				SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.OnButtonUp(actionName);
			}
		}
	}
}
