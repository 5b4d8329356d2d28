/*
 * Builds and drives the graphics options list: five rows for resolution, screen mode, an apply
 * button, quality level and an advanced entry. LoadMenuItem creates one model per Item value in
 * enum order, and CreateMenuItemObject hands each model to the list element at the same index.
 * UpdateInput, called by the owner, moves the cursor, steps a row's value left or right, or
 * handles the two button rows. Resolution and screen mode take effect only when the apply row is
 * decided, while quality changes take effect as soon as the value changes. OnEnable rewinds the
 * cursor and refreshes each row's starting value every time the menu reopens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace BRIMELIN
{
	public class MenuGraphicsSettings : ItemListVertical<OptionListItem>
	{
		/// <summary>
		/// Values double as row indices: the list is built in this order and menuItems is indexed
		/// with (int)Item, so reordering here reorders the menu and its handlers.
		/// </summary>
		private enum Item
		{
			Resolution,
			ScreenMode,
			ApplyResolution,
			QualityLevel,
			Advanced,

			/// <summary>
			/// Row count (5), used as the loop bound in LoadMenuItem; it must stay last.
			/// </summary>
			Num,
		}

		[Header("MenuGraphicsSettings")]
		[SerializeField] private Sprite highlightSprite = default;

		[SerializeField] private OverwriteQualitySettings overwriteQualitySettings = default;

		private List<OptionListItem.Model> itemModels;

		/// <summary>
		/// Set when the advanced row is decided; the owner reads it through DecideAdvancedGraphics,
		/// and OnEnable clears it.
		/// </summary>
		private bool becideAdvancedGraphics;
		public bool DecideAdvancedGraphics { get { return becideAdvancedGraphics; } }




		/// <summary>
		/// Plays a menu sound effect on the standard channel of the shared SE player.
		/// </summary>
		private static void PlayOneShot(SEPlayer.Key key)
		{
			var sePlayer = SingletonMonoBehaviour<SEPlayer>.Instance;
			sePlayer.PlayOneShot(SEPlayer.Channel.kStandard, key);
		}




		public bool UpdateInput()
		{
			// Only one branch of the chain below runs per frame, in priority order: vertical keys,
			// mouse hover, scrollbar click, value change, then decide.
			var menuItem = menuItems[currentListIndex];

			if (InputHelper.Vertical.PressedInterval())
			{
				if (UpdateListVertical())
				{
					PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				}
			}
			else if (UpdateMouseOverlapCursorIndex())
			{
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
			}
			else if (UpdateScrollBarClick())
			{
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
			}
			else if (menuItem.HasValue && InputHelper.Horizontal.PressedInterval())
			{
				// Zero counts as right: a Current of 0 gives +1, and any negative value gives -1.
				int sign = (InputHelper.Horizontal.Current >= 0) ? +1 : -1;

				// The cursor sound plays only when SetValue returns true.
				if (menuItem.SetValue(menuItem.ValueIndex + sign))
				{
					PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				}
			}
			else if (!menuItem.HasValue)
			{
				// Only button rows, which have no value table, react to decide or a mouse click.
				if (InputHelper.GetButtonDown(InputAlias.Decide) || MouseClickOnSelectButton())
				{
					if (currentListIndex == (int)Item.ApplyResolution)
					{
						// 解像度とウインドウタイプを適用

						foreach (var item in menuItems)
						{
							// Apply is called on every row, not only the two display rows, so the
							// resolution and screen mode choices take effect together here.
							item.Apply();
						}

						PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					}
					else if (currentListIndex == (int)Item.Advanced)
					{
						// 詳細グラフィック設定へ遷移
						becideAdvancedGraphics = true;
					}
				}
			}

			return false;
		}




		private void Start()
		{
			Initialize();
		}

		private void OnEnable()
		{
			// The first OnEnable can run before Start has built the rows, in which case there is
			// nothing to reset yet.
			if (menuItems.IsNullOrEmpty()) { return; }


			becideAdvancedGraphics = false;

			// アイテム表示位置とカーソル位置を初期化
			SetStartIndex(0, CreateArrayLength);

			// アイテムの変更前の値を取得しておく
			foreach (var item in menuItems)
			{
				// Refreshes each row's remembered starting value each time the menu opens.
				item.ResetValue();
			}
		}




		/// <summary>
		/// メニューに表示する項目を作成
		/// </summary>
		protected override void LoadMenuItem()
		{
			itemModels = new List<OptionListItem.Model>();

			// Walking the enum keeps model i paired with Item i, which UpdateInput and
			// SetQualityLevelCustom rely on when indexing menuItems.
			for (int i = 0; i < (int)Item.Num; i++)
			{
				var type = (Item)i;
				switch (type)
				{
					case Item.Resolution:
						itemModels.Add(CreateModelResolution());
						break;

					case Item.ScreenMode:
						itemModels.Add(CreateModelScreenMode());
						break;

					case Item.ApplyResolution:
						itemModels.Add(CreateModelApply());
						break;

					case Item.QualityLevel:
						itemModels.Add(CreateModelQualityLevel());
						break;

					case Item.Advanced:
						itemModels.Add(CreateModelAdvanced());
						break;
				}
			}

			// Tells the base list how many elements to create: five here.
			CreateArrayLength = itemModels.Count;
		}




		/// <summary>
		/// 項目の生成
		/// </summary>
		protected override void CreateMenuItemObject()
		{
			base.CreateMenuItemObject();

			for (int i = 0; i < itemModels.Count; i++)
			{
				var model = itemModels[i];
				// Odd rows (1 and 3) get a flipped base frame, so frames alternate down the list.
				model.isFlipBaseFrame = (i % 2 == 1);

				menuItems[i].Initialize(model);
			}
		}




		/// <summary>
		/// 選択中の項目の表示更新
		/// </summary>
		protected override void SetMenuItem()
		{
			UpdateCursorHighlight();
		}




		/// <summary>
		/// カーソルの更新
		/// </summary>
		protected override void UpdateCursor(int sign)
		{
			base.UpdateCursor(sign);
			UpdateCursorHighlight();

			var pos = cursor.localPosition;
			// Rows with a value table shift the cursor by DefaultCursorOffset.x, while button rows
			// put it at x 0.
			pos.x = (menuItems[currentListIndex].HasValue) ? DefaultCursorOffset.x : 0f;
			cursor.localPosition = pos;
		}

		private void UpdateCursorHighlight()
		{
			for (int i = 0; i < menuItems.Length; i++)
			{
				// Only the current row gets the highlight sprite; every other row is cleared with
				// null.
				var sprite = (i == currentListIndex) ? highlightSprite : null;

				menuItems[i].SetHighlight(sprite);
			}
		}




		/// <summary>
		/// 解像度メニュー作成
		/// </summary>
		private OptionListItem.Model CreateModelResolution()
		{
			var model = new OptionListItem.Model();

			// 名前
			{
				model.nameType = OptionListItem.Model.TextType.ID;
				model.nameText = "Graphics_Resolution";
			}

			// 値テーブル
			var resolutions = FilteredResolutions();
			{
				model.valueType = OptionListItem.Model.TextType.Plain;
				model.valueTexts = new string[resolutions.Length];

				for (int i = 0; i < resolutions.Length; i++)
				{
					// Labels are plain text such as 1920x1080 with no refresh rate, which is why
					// modes with the same size are merged first.
					model.valueTexts[i] = string.Format("{0}x{1}", resolutions[i].width, resolutions[i].height);
				}
			}

			// 初期の値
			model.getInitialValueIndex = () =>
			{
				// Picks the entry that matches the current window size; if none matches, entry 0
				// is selected.
				for (int i = 0; i < resolutions.Length; i++)
				{
					if (Screen.width == resolutions[i].width && Screen.height == resolutions[i].height)
					{
						return i;
					}
				}

				return 0;
			}
			;

			model.initialValueIndex = model.getInitialValueIndex();

			// 設定値反映時の挙動指定
			model.onValueApplyed = (index) =>
			{
				// 解像度の変更
				Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreen);
				Debug.LogFormat("SetResolution: {0}", Screen.currentResolution);
			}
			;

			return model;
		}

		/// <summary>
		/// Returns Screen.resolutions with width and height duplicates dropped, keeping the first
		/// of each in the engine's order; for example, 1920x1080 at 60 Hz and at 144 Hz collapse
		/// into one entry.
		/// </summary>
		private static Resolution[] FilteredResolutions()
		{
			var results = new List<Resolution>();

			var resolutions = Screen.resolutions;
			foreach (var item in resolutions)
			{
				bool flag = false;
				foreach (var result in results)
				{
					if (IsEquals(item, result))
					{
						flag = true;
						break;
					}
				}

				if (!flag)
				{
					results.Add(item);
				}
			}

			return results.ToArray();
		}

		/// <summary>
		/// Compares size only; refresh rate is ignored.
		/// </summary>
		private static bool IsEquals(Resolution x, Resolution y)
		{
			return (x.width == y.width && x.height == y.height);
		}




		/// <summary>
		/// ウインドウタイプメニュー作成
		/// </summary>
		private OptionListItem.Model CreateModelScreenMode()
		{
			var model = new OptionListItem.Model();

			// 名前
			{
				model.nameType = OptionListItem.Model.TextType.ID;
				model.nameText = "Graphics_ScreenMode";
			}

			// 値テーブル
			{
				// Index 0 is window and 1 is full screen; the apply handler below treats any
				// non-zero index as full screen.
				model.valueType = OptionListItem.Model.TextType.ID;
				model.valueTexts = new string[] {
					"ScreenMode_Window",
					"ScreenMode_Full",
				};
			}

			// 初期の値
			model.initialValueIndex = (!Screen.fullScreen) ? 0 : 1;
			model.getInitialValueIndex = () =>
			{
				return (!Screen.fullScreen) ? 0 : 1;
			}
			;

			model.initialValueIndex = model.getInitialValueIndex();

			// 設定値反映時の挙動指定
			model.onValueApplyed = (index) =>
			{
				// ウインドウモードの変更
				Screen.fullScreen = (index != 0);
				Debug.LogFormat("fullScreen: {0}", Screen.fullScreen);
			}
			;

			return model;
		}




		/// <summary>
		/// 項目[解像度 / ウインドウタイプ 変更適用]
		/// </summary>
		private OptionListItem.Model CreateModelApply()
		{
			OptionListItem.Model model = new OptionListItem.Model();

			// 名前
			{
				model.nameType = OptionListItem.Model.TextType.ID;
				model.nameText = "Graphics_ApplyResolution";
			}

			return model;
		}




		/// <summary>
		/// 項目[詳細設定]作成
		/// </summary>
		private OptionListItem.Model CreateModelAdvanced()
		{
			OptionListItem.Model model = new OptionListItem.Model();

			// 名前
			{
				model.nameType = OptionListItem.Model.TextType.ID;
				model.nameText = "Graphics_Advanced";
			}

			return model;
		}




		/// <summary>
		/// 項目[グラフィックの品質]
		/// </summary>
		private OptionListItem.Model CreateModelQualityLevel()
		{
			OptionListItem.Model model = new OptionListItem.Model();

			// 名前
			{
				model.nameType = OptionListItem.Model.TextType.ID;
				model.nameText = "Graphics_QualityLevel";
			}

			// When OptionInfo marks a custom setup, the row starts on the sixth entry,
			// Quality_Custom, instead of the engine's current level.
			if (SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality)
			{
				model.initialValueIndex = 5;
			}
			else
			{
				model.initialValueIndex = (int)QualitySettings.GetQualityLevel();
			}
			// Stepping past either end wraps to the other end.
			model.loop = true;

			// Entry order lines up with quality level indices 0 to 4, and index 5 is the custom
			// entry.
			string[] names = { "Quality_Lowest", "Quality_Low", "Quality_Middle", "Quality_High", "Quality_VeryHigh", "Quality_Custom" };

			model.valueType = OptionListItem.Model.TextType.ID;
			model.valueTexts = names;

			model.getInitialValueIndex = () =>
			{
				return (int)QualitySettings.GetQualityLevel();
			}
			;

			// 設定値反映時の挙動指定
			model.onValueChanged = (index) =>
			{
				// This runs on every value change rather than on apply, so the quality level
				// switches immediately while the player steps through it.
				SingletonMonoBehaviour<OptionInfo>.Instance.QualityLevel = index;
				QualitySettings.SetQualityLevel(index);
				// Choosing the custom entry marks OptionInfo as custom and copies the active
				// quality settings into it; any other entry clears the custom mark.
				if (index == 5)
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality = true;
					QualitySettingHelper.CopyQualitySettingsToOptionInfo();
				}
				else
				{
					SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality = false;
                }

				Debug.LogFormat("SetQualityLevel: {0}", QualitySettings.GetQualityLevel());
			}
			;

			return model;
		}


		/// <summary>
		/// Switches the quality row to the custom entry once; if OptionInfo already marks custom,
		/// the row is left as it is.
		/// </summary>
		private void SetQualityLevelCustom()
		{
			if (!SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality)
			{
				SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality = true;
				menuItems[(int)Item.QualityLevel].SetValue(5);
			}
		}
	}
}
