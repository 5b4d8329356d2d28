/*
 * Builds the advanced graphics rows of a vertical option list and routes input to them: v-sync,
 * texture quality, anti-aliasing, soft particles, shadow and LOD bias. LoadMenuItem creates one
 * model per Item value in enum order and records the count. CreateMenuItemObject then hands each
 * model to the row objects the base class created, so it depends on itemModels already being
 * filled. Each model reads its starting index from the current Unity QualitySettings. On a change,
 * it first switches OptionInfo to custom quality through SetQualityLevelCustom and then writes the
 * new setting.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	public class MenuOptionAdvancedGraphics : MenuOptionItemListVertical
	{
		public enum Item
		{
			VSync,
			TextureQuality,
			AntiAliasing,
			SoftParticles,
			Shadow,
			LODBias,
			Num,
		}

		/// <summary>
		/// Maps between QualitySettings.masterTextureLimit and the row's value index. Limit 0 gives
		/// index 2 ("Full") and limit 2 gives index 0 ("QuarterRes"). The table is its own inverse,
		/// so the getter and the change handler both index into it.
		/// </summary>
		private static int[] MasterTextureLimitToIndexs = new int[] { 2, 1, 0 };
		/// <summary>
		/// Display strings for the LOD bias slider, kept position for position with LODBiasValues
		/// below. Both arrays must keep the same length and order.
		/// </summary>
		private static string[] LODBiasTexts = new string[] { "1", "1.1", "1.2", "1.3", "1.4", "1.5", "1.6", "1.7", "1.8", "1.9", "2" };
		private static float[] LODBiasValues = new float[] { 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f };

		private List<OptionListItem.Model> itemModels;

		[UnityEngine.SerializeField]
		private LocalizedTextPath menuTextPath;
		[UnityEngine.SerializeField]
		private LocalizedTextPath menuSteamTextPath;
		[UnityEngine.SerializeField]
		private OverwriteQualitySettings overwriteQualitySettings;

		private static void PlayOneShot(SEPlayer.Key key)
		{
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
		}

		/// <summary>
		/// Handles at most one kind of input per call, in priority order: keyboard or pad vertical
		/// move, mouse hover, scroll bar click, horizontal value change, then decide. It returns
		/// true only when the selected row has no value and decide or a click on the select button
		/// occurs. Value changes are handled here and never return true.
		/// </summary>
		public bool UpdateInput()
		{
			// Guards calls made before the base class has created the row objects.
			if (menuItems == null) return false;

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
				// A horizontal reading of exactly zero counts as a step to the right, so the value
				// index moves by +1 or -1. The cursor sound plays only when SetValue reports true.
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
		/// Each enable moves the list back to index 0 over all rows and resets every row's value.
		/// On the first enable, which Unity runs before Start, menuItems is still empty and this
		/// returns early.
		/// </summary>
		void OnEnable()
		{
			if (menuItems.IsNullOrEmpty()) return;
			SetStartIndex(0, CreateArrayLength);
			foreach (var item in menuItems)
			{
				item.ResetValue();
			}
		}

		/// <summary>
		/// Rows appear in the order of the Item enum. Num is only the loop bound and has no row.
		/// </summary>
		protected override void LoadMenuItem()
		{
			itemModels = new List<OptionListItem.Model>();

			for (var id = 0; id < (int)Item.Num; id++)
			{
				switch ((Item)id)
				{
					case Item.VSync: itemModels.Add(CreateModelVsync()); break;
					case Item.TextureQuality: itemModels.Add(CreateModelTextureQuality()); break;
					case Item.AntiAliasing: itemModels.Add(CreateModelAntiAliasing()); break;
					case Item.SoftParticles: itemModels.Add(CreateModelSoftParticles()); break;
					case Item.Shadow: itemModels.Add(CreateModelShadow()); break;
					case Item.LODBias: itemModels.Add(CreateModelLODBias()); break;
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
				// Odd rows (1, 3, 5) get the flipped base frame, which alternates the row
				// backgrounds.
				m.isFlipBaseFrame = i % 2 == 1;
				menuItems[i].Initialize(m);
			}
		}

		#region Model Setting

		/// <summary>
		/// Switches to custom quality only on the first change. It copies the current
		/// QualitySettings into OptionInfo before the calling handler alters any setting, so the
		/// snapshot still holds the pre-change values. Later calls see CustomQuality already true
		/// and do nothing.
		/// </summary>
		void SetQualityLevelCustom()
		{
			if (!SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality)
			{
				SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality = true;
				QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				QualitySettingHelper.ApplyCustomSetting();
			}
		}

		private OptionListItem.Model CreateModelShadow()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Graphics_Shadow",
				nameTextPath = menuSteamTextPath,
				valueType = OptionListItem.Model.TextType.ID,
				valueTexts = new string[]{
					"Shadow_None",
					"Shadow_Low",
					"Shadow_Middle",
					"Shadow_High",
					"Shadow_VeryHigh",
				},
				valueTextPath = menuSteamTextPath,
				getInitialValueIndex = () => { return QualitySettingHelper.GetShadowQuality(); },
				onValueChanged = index =>
				{
					// Shadow writes its index straight into OptionInfo.ShadowQuality and applies
					// it through overwriteQualitySettings. It does not copy QualitySettings back
					// the way the other handlers do.
					SetQualityLevelCustom();
					SingletonMonoBehaviour<OptionInfo>.Instance.ShadowQuality = index;
					overwriteQualitySettings.ApplyShadow(index);
				},
			};
			// The getter stays on the model, and its value at creation time is also stored as the
			// initial index.
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		private OptionListItem.Model CreateModelVsync()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Graphics_Vsync",
				nameTextPath = menuSteamTextPath,
				valueType = OptionListItem.Model.TextType.ID,
				valueTextPath = menuTextPath,
				valueTexts = new string[]{
					"Option_OFF",
					"Option_ON",
				},
				getInitialValueIndex = () => { return UnityEngine.QualitySettings.vSyncCount == 0 ? 0 : 1; },
				onValueChanged = index =>
				{
					SetQualityLevelCustom();
					// Any non-zero vSyncCount reads as ON (index 1), and choosing ON always sets
					// the count to 1.
					UnityEngine.QualitySettings.vSyncCount = index == 0 ? 0 : 1;
					UnityEngine.Debug.LogFormat("Vsync: {0}", UnityEngine.QualitySettings.vSyncCount);
					// Copies the changed setting back into OptionInfo after the change, unlike the
					// copy made inside SetQualityLevelCustom.
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				},
			};
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		private OptionListItem.Model CreateModelTextureQuality()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameTextPath = menuSteamTextPath,
				nameText = "Graphics_TextureQuality",
				valueType = OptionListItem.Model.TextType.ID,
				valueTextPath = menuSteamTextPath,
				valueTexts = new string[]{
					"TextureQuality_QuarterRes",
					"TextureQuality_HalfRes",
					"TextureQuality_Full",
				},
				getInitialValueIndex = () => { return MasterTextureLimitToIndexs[UnityEngine.QualitySettings.masterTextureLimit]; },
				onValueChanged = index =>
				{
					SetQualityLevelCustom();
					UnityEngine.QualitySettings.masterTextureLimit = MasterTextureLimitToIndexs[index];
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				},
			};
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		private OptionListItem.Model CreateModelAntiAliasing()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Graphics_AntiAliasing",
				nameTextPath = menuSteamTextPath,
				valueType = OptionListItem.Model.TextType.ID,
				valueTextPath = menuSteamTextPath,
				valueTexts = new string[]{
					"AntiAliasing_None",
					"AntiAliasing_2x",
					"AntiAliasing_4x",
					"AntiAliasing_8x",
				},
				getInitialValueIndex = () =>
				{
					// Converts the sample count to an index with log2. 0 is raised to 1 and gives
					// index 0, 2 gives 1, 4 gives 2 and 8 gives 3. The float result is truncated
					// to an int.
					var index = UnityEngine.Mathf.Log(UnityEngine.Mathf.Max(1, UnityEngine.QualitySettings.antiAliasing), 2);
					return (int)index;
				},
				onValueChanged = index =>
				{
					// The inverse of the log2 mapping in the getter: index 0 turns anti-aliasing
					// off, and indices 1 to 3 give 2, 4 and 8 samples.
					int[] antiAliasing = { 0, 2, 4, 8 };
					SetQualityLevelCustom();
					UnityEngine.QualitySettings.antiAliasing = (antiAliasing[index]);
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				},
			};
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		private OptionListItem.Model CreateModelSoftParticles()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Graphics_SoftParticles",
				nameTextPath = menuSteamTextPath,
				valueType = OptionListItem.Model.TextType.ID,
				valueTextPath = menuTextPath,
				valueTexts = new string[]{
					"Option_OFF",
					"Option_ON",
				},
				getInitialValueIndex = () => { return UnityEngine.QualitySettings.softParticles ? 1 : 0; },
				onValueChanged = index =>
				{
					SetQualityLevelCustom();
					UnityEngine.QualitySettings.softParticles = (index == 0 ? false : true);
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				},
			};
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		private OptionListItem.Model CreateModelLODBias()
		{
			var model = new OptionListItem.Model
			{
				nameType = OptionListItem.Model.TextType.ID,
				nameText = "Graphics_LodBias",
				nameTextPath = menuSteamTextPath,
				valueType = OptionListItem.Model.TextType.Plain,
				valueTextPath = menuTextPath,
				valueTexts = LODBiasTexts,
				slider = true,
				getInitialValueIndex = () => { return LodBiasToTextIndx(); },
				onValueChanged = index =>
				{
					SetQualityLevelCustom();
					// The slider index picks the bias from the parallel table. For example, index
					// 3 sets 1.3, shown as "1.3".
					UnityEngine.QualitySettings.lodBias = LODBiasValues[index];
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				},
			};
			model.initialValueIndex = model.getInitialValueIndex();
			return model;
		}

		/// <summary>
		/// Finds the table entry matching the current lodBias with a float tolerance. For example,
		/// 1.3 returns index 3.
		/// </summary>
		private int LodBiasToTextIndx()
		{
			var lodBias = UnityEngine.QualitySettings.lodBias;
			for(var i = 0; i < LODBiasValues.Length; i++)
			{
				if(UnityEngine.Mathf.Approximately(lodBias, LODBiasValues[i]))
				{
					return i;
				}
			}

			// A bias not in the table, such as 0.7, falls back to index 0, so the slider shows
			// "1".
			return 0;
		}
		
		#endregion
	}
}
