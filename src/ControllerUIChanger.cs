/*
 * Shows a row of controller prompts, each an icon or key name plus a localized label, built from a
 * MenuControllerKey asset. SetControllerUIs finds an asset by name and passes it to SetNavi.
 * SetNavi hides every slot, fills the leading slots from the asset's keys and textIds, and sets
 * requestAlignment. LateUpdate then lays the row out once. It also re-runs SetNavi whenever the
 * last-used input switches between keyboard and controller.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class ControllerUIChanger : MonoBehaviour
	{
		[SerializeField]
		private LocalizedTextPath menuText;

		[SerializeField]
		private LocalizedTextPath steamText;

		[SerializeField]
		private LocalizedTextPath keynameText;

		[FormerlySerializedAs("buttonsImage")]
		[SerializeField]
		private Image[] buttonImage;

		[FormerlySerializedAs("buttonsText")]
		[SerializeField]
		private Text[] buttonText;

		[SerializeField]
		private Text[] keyNameText;

		[SerializeField]
		private MenuControllerKey[] uiKeyInfo;

		[SerializeField]
		private LocalizedTextReference textReference;

		/// <summary>
		/// Lets SetNavi defer layout to the next LateUpdate, which clears it after one
		/// RefreshAlignment.
		/// </summary>
		private bool requestAlignment;

		/// <summary>
		/// Last asset passed to SetNavi, kept so LateUpdate can rebuild the prompts after a device
		/// switch; while null that rebuild never runs.
		/// </summary>
		private MenuControllerKey menuControllerKey;

		/// <summary>
		/// Input-device state captured at the last SetNavi, compared every LateUpdate with the
		/// repository's current value.
		/// </summary>
		private bool lastInputKeybord;

		/// <summary>
		/// Lays slots out left to right. It handles the shorter of buttons and texts, and a slot
		/// with a null image or text is skipped without advancing x. Each icon is centred at the
		/// running x, the label's x is half label plus half icon width, and x then advances by icon
		/// + label + 36. Example: icon 40 and label 100 starting at 0 put the icon at 20 and the
		/// label at 70, and the next slot starts at 176.
		/// </summary>
		public static void AlignmentButtonUIs(Image[] buttons, Text[] keyNameTexts, Text[] texts, float preferredHeight = 0f)
		{
			float spacing = 36f;
			float currentX = 0f;
			int count = Mathf.Min(buttons.Length, texts.Length);
			for (int i = 0; i < count; i++)
			{
				Text text = texts[i];
				Image image = buttons[i];
				Text keyNameText = (keyNameTexts != null && i < keyNameTexts.Length) ? keyNameTexts[i] : null;
				if (text == null || image == null)
				{
					continue;
				}
				// Sizes the label to its text so that its width can drive the spacing below.
				text.rectTransform.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
				if (keyNameText != null && keyNameText.enabled)
				{
					keyNameText.rectTransform.sizeDelta = new Vector2(keyNameText.preferredWidth, keyNameText.preferredHeight);
				}
				// An enabled key-name text stands in for the icon, so its width is used instead of
				// the image's.
				float iconWidth = ((keyNameText != null && keyNameText.enabled) ? keyNameText.rectTransform.sizeDelta.x : image.rectTransform.sizeDelta.x);
				float textWidth = text.rectTransform.sizeDelta.x;
				Vector3 localPosition = image.rectTransform.localPosition;
				localPosition.x = currentX + iconWidth / 2f;
				image.rectTransform.localPosition = localPosition;
				Vector3 localPosition2 = text.rectTransform.localPosition;
				localPosition2.x = textWidth / 2f + iconWidth / 2f;
				text.rectTransform.localPosition = localPosition2;
				currentX += iconWidth + textWidth + spacing;
			}
		}

		/// <summary>
		/// Linear search by asset name where the first match wins; if nothing matches, the prompts
		/// stay as they were.
		/// </summary>
		public void SetControllerUIs(string name)
		{
			for (int i = 0; i < uiKeyInfo.Length; i++)
			{
				if (uiKeyInfo[i].name == name)
				{
					SetNavi(uiKeyInfo[i]);
					break;
				}
			}
		}

		/// <summary>
		/// The parameter shadows the uiKeyInfo field, so inside this method uiKeyInfo means the
		/// asset passed in.
		/// </summary>
		public void SetNavi(MenuControllerKey uiKeyInfo)
		{
			menuControllerKey = uiKeyInfo;
			lastInputKeybord = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord;
			// Everything is hidden first so slots beyond this asset's key count stay hidden.
			for (int i = 0; i < buttonImage.Length; i++)
			{
				buttonImage[i].enabled = false;
			}
			for (int j = 0; j < buttonText.Length; j++)
			{
				buttonText[j].enabled = false;
			}
			if (keyNameText != null)
			{
				for (int k = 0; k < keyNameText.Length; k++)
				{
					keyNameText[k].enabled = false;
				}
			}
			// Fills at most one slot per image; textIds and buttonText are indexed in step with
			// keys, so both must be at least as long as the filled count.
			for (int l = 0; l < uiKeyInfo.keys.Length && l < buttonImage.Length; l++)
			{
				ControllerUIData.Key key = uiKeyInfo.keys[l];
				string text = uiKeyInfo.textIds[l];
				// The same input name is used to look up the icon sprite and, when no sprite
				// exists, as the text ID for the key-name fallback.
				string inputActionName = InputHelper.LastInputMatchKeyName(ControllerUIData.KeyToActionName(key));
				InputKey inputKey = SingletonMonoBehaviour<InputKeyRepository>.Instance.Find(inputActionName);
				if (inputKey != null && inputKey.sprite != null)
				{
					buttonImage[l].enabled = true;
					buttonImage[l].sprite = inputKey.sprite;
				}
				else
				{
					buttonImage[l].enabled = false;
					buttonImage[l].sprite = null;
					// With no sprite, the slot's key-name text is shown and localized by the input
					// name instead of the icon.
					if (keyNameText != null && l < keyNameText.Length && keyNameText[l] != null)
					{
						keyNameText[l].enabled = true;
						LocalizedTextSetter component = keyNameText[l].GetComponent<LocalizedTextSetter>();
						component.SetTextID(inputActionName);
					}
				}
				// Each icon gets an InputKeyButton bound to the key's action, added on first use
				// and reused after.
				InputKeyButton inputKeyButton = buttonImage[l].gameObject.GetComponent<InputKeyButton>();
				if (inputKeyButton == null)
				{
					inputKeyButton = buttonImage[l].gameObject.AddComponent<InputKeyButton>();
				}
				inputKeyButton.SetAction(ControllerUIData.KeyToActionName(key));
				buttonText[l].enabled = true;
				LocalizedTextSetter localizedTextSetter = buttonText[l].gameObject.GetComponent<LocalizedTextSetter>();
				if (localizedTextSetter == null)
				{
					localizedTextSetter = buttonText[l].gameObject.AddComponent<LocalizedTextSetter>();
				}
				// The label reads from steamText when that path holds the ID, otherwise from
				// menuText.
				if (LocalizedTextRepository.Exist(new LocalizedTextReference(steamText, text)))
				{
					localizedTextSetter.SetTextPath(steamText);
				}
				else
				{
					localizedTextSetter.SetTextPath(menuText);
				}
				localizedTextSetter.SetTextID(text);
			}
			requestAlignment = true;
		}

		public void RefreshAlignment()
		{
			AlignmentButtonUIs(buttonImage, keyNameText, buttonText, 32f);
		}

		private void LateUpdate()
		{
			// Rebuild on a device switch only after some asset has been shown.
			if (lastInputKeybord != SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord && !(menuControllerKey == null))
			{
				SetNavi(menuControllerKey);
			}
			if (requestAlignment)
			{
				RefreshAlignment();
				requestAlignment = false;
			}
		}

		private void Start()
		{
		}
	}
}
