/*
 * Builds the general option rows and handles list input for them: message speed, HUD display and,
 * when more than one language is selectable, language. LoadMenuItem fills itemModels and sets
 * CreateArrayLength. CreateMenuItemObject then initializes one row per model, so the row count is
 * two or three. Values are read from and written to OptionInfo, and language changes are also
 * applied through LocaleRepository.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	public class MenuOptionGeneral : MenuOptionItemListVertical
	{
		public enum Item
		{
			MessageSpeed,
			HUD,
			Language,
			Num,
		}

		List<OptionListItem.Model> itemModels;

		[UnityEngine.SerializeField]
		private LocalizedTextPath menuLanguageTextPath;

		private static void PlayOneShot(SEPlayer.Key key)
		{
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
		}

		/// <summary>
		/// Handles one input per call, in the order vertical, hover, scroll bar, horizontal,
		/// decide. It returns true only when decide hits a row that has no value.
		/// </summary>
		public bool UpdateInput()
		{
			OptionListItem target = menuItems[currentListIndex];

			if (InputHelper.Vertical.PressedInterval())
			{
				if (UpdateListVertical())
				{
					PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				}
			}
			else if (UpdateMouseOverlapCursorIndex(false))
			{
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
			}
			else if (UpdateScrollBarClick())
			{
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
			}
			else if (target.HasValue && InputHelper.Horizontal.PressedInterval())
			{
				// A zero horizontal reading steps right. The sound plays only if SetValue
				// succeeds.
				var offset = InputHelper.Horizontal.Current >= 0f ? 1 : -1;
				if (target.SetValue(target.ValueIndex + offset))
				{
					PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				}
			}
			else if (!target.HasValue)
			{
				if (InputHelper.GetButtonDown(InputAlias.Decide) || MouseClickOnSelectButton())
				{
					return true;
				}
			}

			return false;
		}

		void Start()
		{
			Initialize();
		}

		/// <summary>
		/// On each enable after the first, restarts the list at index 0. The first enable precedes
		/// Start, so menuItems is still empty.
		/// </summary>
		void OnEnable()
		{
			if (menuItems.IsNullOrEmpty()) return;
			SetStartIndex(0, CreateArrayLength);
		}

		protected override void LoadMenuItem()
		{
			itemModels = new List<OptionListItem.Model>();

			for (var id = 0; id < (int)Item.Num; id++)
			{
				switch ((Item)id)
				{
					case Item.MessageSpeed: itemModels.Add(CreateModelMessageSpeed()); break;
					case Item.HUD: itemModels.Add(CreateModelHUD()); break;
					case Item.Language:
						// The language row is skipped when one language or none is selectable, so
						// the list then holds only two rows.
						if (SingletonMonoBehaviour<LocaleRepository>.Instance.SelectableLanguageLength() > 1)
						{
							itemModels.Add(CreateModelLanguage());
						}
						break;
				}
			}

			CreateArrayLength = itemModels.Count;
		}

		protected override void CreateMenuItemObject()
		{
			base.CreateMenuItemObject();

			for (var i = 0; i < itemModels.Count; i++)
			{
				var m = itemModels[i];
				// Odd rows get the flipped frame for alternating backgrounds.
				m.isFlipBaseFrame = i % 2 == 1;
				menuItems[i].Initialize(m);
			}
		}

		#region Model Setting

		private OptionListItem.Model CreateModelMessageSpeed()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Option_MessageSpeed",
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Option_MessageSpeed1",
					"Option_MessageSpeed2",
					"Option_MessageSpeed3",
					"Option_MessageSpeed4",
				},
				initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitIndex,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitIndex = index;
					UnityEngine.Debug.LogFormat("MessageSpeed: {0}", index);
				},
			};
		}

		private OptionListItem.Model CreateModelHUD()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Option_HUDDisplay",
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Option_ON",
					"Option_OFF",
				},
				initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD ? 0 : 1,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD = index == 0;
					UnityEngine.Debug.LogFormat("HUDDisplay: {0}", SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD);
				},
			};
		}

		private OptionListItem.Model CreateModelLanguage()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameTextPath = menuLanguageTextPath,
				nameText = "Option_Language",
				valueType = OptionListItem.Model.TextType.ID,
				valueTextPath = menuLanguageTextPath,
				valueTexts = CreateValueTexts(SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLocaleList),
				initialValueIndex = SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLanguageIndex(),
				onValueChanged = index =>
				{
					// Reads the locale list again at change time and takes the code of the entry
					// at the chosen index. That code is stored in OptionInfo before ChangeLanguage
					// is called with it.
					var localeList = SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLocaleList;
					var language = localeList.list[index].code;
					SingletonMonoBehaviour<OptionInfo>.Instance.Language = language;
					LocaleRepository.ChangeLanguage(language);
				},
			};
		}

		private string[] CreateValueTexts(LocaleList localeList)
		{
			// Returns one label ID per locale entry, in list order, so label positions match the
			// indices used by the change handler.
			string[] valueTexts = new string[localeList.list.Count];
			for (int i = 0; i < localeList.list.Count; i++)
			{
				valueTexts[i] = localeList.list[i].text.TextID;
			}
			return valueTexts;
		}
		#endregion
	}
}
