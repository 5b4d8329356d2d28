/*
 * Builds the control rows of a vertical option list and handles cursor and value input for them:
 * camera up/down and left/right reversal, camera speed, gamepad layout and mouse sensitivity.
 * LoadMenuItem fills itemModels in Item order. CreateMenuItemObject then passes each model to its
 * row, so it needs LoadMenuItem to have run first. Every model takes its starting index from
 * OptionInfo, and its onValueChanged callback writes the chosen value back into OptionInfo.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	public class MenuOptionControl : MenuOptionItemListVertical
	{
		public enum Item
		{
			UpDownReverse,
			LeftRightReverse,
			CameraRotateSpeed,
			GamePad,
			MouseSensitivity,
			Num,
		}

		[UnityEngine.SerializeField]
		private LocalizedTextPath menuSteamTextPath;
		private List<OptionListItem.Model> itemModels;

		private static void PlayOneShot(SEPlayer.Key key)
		{
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
		}

		/// <summary>
		/// One input kind is handled per call, in the order vertical move, mouse hover, scroll bar,
		/// horizontal value step, decide. It returns true only for decide on a row without a value.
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
				// A horizontal reading of zero counts as +1. The sound plays only when SetValue
				// accepts the new index.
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
		/// Resets the list to index 0 across all rows on each enable. It does nothing on the first
		/// enable, which runs before Start has built the rows.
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
					case Item.UpDownReverse: itemModels.Add(CreateModelUpDownReverse()); break;
					case Item.LeftRightReverse: itemModels.Add(CreateModelLeftRightReverse()); break;
					case Item.CameraRotateSpeed: itemModels.Add(CreateModelCameraRotateSpeed()); break;
					case Item.GamePad: itemModels.Add(CreateModelGamePad()); break;
					case Item.MouseSensitivity: itemModels.Add(CreateModelMouseSensitivity()); break;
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
				// Odd-indexed rows use the flipped base frame, so row backgrounds alternate.
				m.isFlipBaseFrame = i % 2 == 1;
				menuItems[i].Initialize(m);
			}
		}

		#region Model Setting

		/// <summary>
		/// Eleven labels give ten equal steps between 0 and mouseSensitivityMax.
		/// </summary>
		private static string[] sensitivityTexts = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10"};
		private static float mouseSensitivityMax = 1.0f;

		private OptionListItem.Model CreateModelUpDownReverse()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Option_CameraUpDown",
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Option_ON",
					"Option_OFF",
				},
				initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraUDReverse ? 0 : 1,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraUDReverse = index == 0;
				},
			};
		}

		private OptionListItem.Model CreateModelLeftRightReverse()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Option_CameraRightLeft",
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Option_ON",
					"Option_OFF",
				},
				initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraLRReverse ? 0 : 1,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraLRReverse = index == 0;
				},
			};
		}

		private OptionListItem.Model CreateModelCameraRotateSpeed()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Option_CameraRotateSpeed",
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Option_CameraRotateSpeed1",
					"Option_CameraRotateSpeed2",
					"Option_CameraRotateSpeed3",
				},
				initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.CameraSpeedIndex,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.CameraSpeedIndex = index;
				},
			};
		}

		private OptionListItem.Model CreateModelGamePad()
		{
			OptionListItem.Model model = new OptionListItem.Model();

			model.nameType = OptionListItem.Model.TextType.ID;
			model.nameTextPath = menuSteamTextPath;
			model.nameText = "Control_GamePadMode";
			// One value per gamepad keybind list, labelled by its deviceNameID. The stored
			// OptionInfo.GamePad index selects an entry of that array.
			KeyBindList[] gamePadKeybinds = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.GamePadKeybinds;
			model.valueTexts = new string[gamePadKeybinds.Length];
			for (int i = 0; i < gamePadKeybinds.Length; i++)
			{
				model.valueTexts[i] = gamePadKeybinds[i].deviceNameID;
			}
			model.valueType = OptionListItem.Model.TextType.ID;
			model.valueTextPath = menuSteamTextPath;
			model.initialValueIndex = SingletonMonoBehaviour<OptionInfo>.Instance.GamePad;
			model.onValueChanged = index =>
			{
				SingletonMonoBehaviour<OptionInfo>.Instance.GamePad = index;
				// Runs after the new index is stored in OptionInfo.
				SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.UpdateGamePadKeybind();
			};	
			return model;
		}

		private OptionListItem.Model CreateModelMouseSensitivity()
		{
			return new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameTextPath = menuSteamTextPath,
				nameText = "Input_MouseSensitivity",
				valueType = OptionListItem.Model.TextType.Plain,
				valueTexts = sensitivityTexts,
				initialValueIndex = MouseSensitivityToIndex(SingletonMonoBehaviour<OptionInfo>.Instance.MouseSensitivity),
				slider = true,
				onValueChanged = index =>
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.MouseSensitivity = IndexToMouseSensitivity(index);
				},
			};

		}

		private int MouseSensitivityToIndex(float sensitivity)
		{
			// Scales sensitivity onto the ten steps and truncates the result. With max 1.0, 0.5
			// gives 5 and 0.37 gives 3.7, which becomes 3. A value of 1.5 would give 15, which the
			// clamp limits to 10.
			var index = (int)((sensitivity / mouseSensitivityMax) * (sensitivityTexts.Length - 1));
			return UnityEngine.Mathf.Clamp(index, 0, sensitivityTexts.Length - 1);
		}

		private float IndexToMouseSensitivity(int index)
		{
			// The inverse of the index mapping: index 7 gives 7 / 10 * 1.0 = 0.7. The clamp keeps
			// the result within 0 to mouseSensitivityMax.
			var sensitivity = ((float)index / (sensitivityTexts.Length - 1)) * mouseSensitivityMax;
			return UnityEngine.Mathf.Clamp(sensitivity, 0f, mouseSensitivityMax);
		}

		#endregion
	}
}
