/*
 * Drives one cell of a key-binding menu: it shows the key bound to an action, as an icon or as
 * localized text, and runs the rebind flow when StartKeyChange is called. That flow hides the
 * navigation frame and opens a key-wait popup. On the popup's callback it either keeps the old
 * key, applies the new one, or asks for confirmation when the key is already used by an action in
 * an overlapping group. Every branch ends in RefreshUI, which restores the frame and clears the
 * scanning flag that suppresses pointer handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	[DefaultExecutionOrder(-1)]
	public class KeyBindButton : MouseOverlapMenu
	{
		[SerializeField]
		private Text text;

		[SerializeField]
		private Image image;

		/// <summary>
		/// Which binding slot this cell edits: 1 is the gamepad slot, 2 the keyboard-and-mouse
		/// slot.
		/// </summary>
		[SerializeField]
		private int inputNo = 1;

		[SerializeField]
		private LocalizedTextReference keyName;

		[SerializeField]
		private Image valueFrame;

		private Image buttonBG;

		private string actionName;

		private bool scaning;

		private NaviFlameUI naviFlameUI;

		private GameObject keyWaitDialogPrefab;

		/// <summary>
		/// Must run before UpdateImage, which uses the buttonBG fetched here.
		/// </summary>
		public void Init(string actionName, NaviFlameUI naviFlameUI, GameObject keyWaitDialogPrefab)
		{
			this.actionName = actionName;
			this.naviFlameUI = naviFlameUI;
			this.keyWaitDialogPrefab = keyWaitDialogPrefab;
			buttonBG = GetComponent<Image>();
			UpdateImage();
		}

		public string ActionName
		{
			get
			{
				return actionName;
			}
			set
			{
				actionName = value;
				UpdateImage();
			}
		}

		public void OnResetDefault()
		{
			UpdateImage();
		}

		public void SetHighlight(Sprite sprite)
		{
			valueFrame.overrideSprite = sprite;
		}

		public void StartKeyChange()
		{
			if (string.IsNullOrEmpty(actionName))
			{
				return;
			}
			// A locked binding only plays the cancel sound and opens nothing.
			if (!SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.IsChangeable(actionName, inputNo))
			{
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
			}
			else
			{
				// Ignores a second call while a scan is still open.
				if (scaning)
				{
					return;
				}
				scaning = true;
				System.Action<int> func = delegate(int index)
				{
					if (cInput.scanInputCancel)
					{
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
						RefreshUI();
					}
					else
					{
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
						string currentKeyName = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.FindKey(actionName, inputNo);
						// Picking the key that is already bound changes nothing, but the UI is
						// still refreshed to end the scan.
						if (currentKeyName == cInput.scanResultKeyName)
						{
							RefreshUI();
						}
						else
						{
							string assignedActionName = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.FindAlreadyAssingedAction(cInput.scanResultKeyName, actionName, inputNo);
							if (string.IsNullOrEmpty(assignedActionName))
							{
								SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ChangeKey(actionName, cInput.scanResultKeyName, inputNo);
								RefreshUI();
							}
							else
							{
								// The clashing action's localized name goes into
								// ConversationParameter before the confirm dialog is created.
								ConversationParameter instance = SingletonMonoBehaviour<ConversationParameter>.Instance;
								LocalizedTextPath assignedActionNamePath = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ActionNamePath;
								instance.actionName = LocalizedTextRepository.Find(new LocalizedTextReference(assignedActionNamePath, assignedActionName));
								string confirmText = LocalizedTextRepository.Find(new LocalizedTextReference(naviFlameUI.SteamTextPath, "KeyBind_Confirm"));
								string yesText = LocalizedTextRepository.Find(new LocalizedTextReference(naviFlameUI.MenuTextPath, "MenuDialog_Yes"));
								string noText = LocalizedTextRepository.Find(new LocalizedTextReference(naviFlameUI.MenuTextPath, "MenuDialog_No"));
								SingletonMonoBehaviour<DialogueManager>.Instance.CreateHorizontalDialog(confirmText, yesText, noText, 1, OnDialogFinished, Vector3.zero, DialogueManager.Timing.NoWait);
							}
						}
					}
				};
				// The navigation frame stays hidden until RefreshUI turns it back on.
				naviFlameUI.gameObject.SetActive(false);
				ConversationParameter instance2 = SingletonMonoBehaviour<ConversationParameter>.Instance;
				LocalizedTextPath actionNamePath = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ActionNamePath;
				instance2.actionName = LocalizedTextRepository.Find(new LocalizedTextReference(actionNamePath, actionName));
				DialogueKeybind.SetScanParam(actionName, inputNo);
				SingletonMonoBehaviour<DialogueManager>.Instance.CreateMsgPopup(keyWaitDialogPrefab, string.Empty, Vector3.zero, func, DialogueManager.Timing.NoWait);
			}
		}

		private void OnDialogFinished(int index)
		{
			// Index 0 is the first choice, the one given the yes text; any other answer keeps the
			// old key.
			if (index == 0)
			{
				SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ChangeKey(actionName, cInput.scanResultKeyName, inputNo);
			}
			RefreshUI();
		}

		private void RefreshUI()
		{
			naviFlameUI.gameObject.SetActive(true);
			naviFlameUI.RefreshNavi();
			UpdateImage();
			scaning = false;
		}

		protected override void OnClick()
		{
			SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.OnButtonDown(InputAlias.Decide);
		}

		protected override void Update()
		{
			// While scanning, the base class's hover and click handling is skipped.
			if (!scaning)
			{
				base.Update();
			}
		}

		public void UpdateImage()
		{
			if (!SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.IsChangeable(actionName, inputNo))
			{
				// A locked binding is drawn in half-transparent grey with no button background.
				this.text.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				buttonBG.enabled = false;
			}
			string keyText = cInput.GetText(actionName, inputNo);
			InputKey inputKey = SingletonMonoBehaviour<InputKeyRepository>.Instance.Find(keyText);
			if (inputKey != null && inputKey.sprite != null)
			{
				this.text.gameObject.SetActive(false);
				image.gameObject.SetActive(true);
				image.sprite = inputKey.sprite;
				return;
			}
			this.text.gameObject.SetActive(true);
			image.gameObject.SetActive(false);
			keyName.TextID = keyText;
			// Without an icon, the key name is shown localized if a text exists, otherwise raw: a
			// key named F8 with neither an icon nor a text shows F8.
			if (LocalizedTextRepository.Exist(keyName))
			{
				this.text.text = LocalizedTextRepository.Find(keyName);
			}
			else
			{
				this.text.text = keyText;
			}
		}
	}
}
