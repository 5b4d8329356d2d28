/*
 * Builds and drives the recipe list page of the main menu. LoadMenuItem turns each recipe from the
 * repository into a RecipeItemInfo, gives unfinished recipes a localized display name and sorts
 * the list by the current sort type. SetMenuItem then draws each row's name, icon, colour, tag and
 * piece indicator from that list. OnEnable prepares the shared canvas and the recipe name path
 * before Initialize, and UpdateInfo refreshes the detail panes for the row at currentListIndex.
 * Update sends input to the food detail popup while it is open and to NormalUpdate otherwise, and
 * skips every frame in which a standard dialog is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class MainMenuRecipeManager : ItemListVertical<MenuItemElement>, IMenuElement
	{
		// 表示用情報
		private List<RecipeItemInfo> itemInfoList = new List<RecipeItemInfo>();

		private static readonly RecipeItemInfo.FoodReplacement[] SlotOrder = new RecipeItemInfo.FoodReplacement[]
		{
			RecipeItemInfo.FoodReplacement.Slot1,
			RecipeItemInfo.FoodReplacement.Slot2,
			RecipeItemInfo.FoodReplacement.Slot3,
			RecipeItemInfo.FoodReplacement.Slot4,
			RecipeItemInfo.FoodReplacement.Secret,
		};

		// コモンキャンバス
		[SerializeField]
		private MenuCommonCanvasSetter commonCanvas = null;

		// メニュー画像
		[SerializeField]
		private Sprite menuIcon = null;

		// メインメニュー
		[SerializeField]
		private MainMenuListManager mainMenuManager = null;

		// レシピリスト
		[SerializeField]
		private GameObject recipeListObj = null;

		// 未入手時に表示するアイコン画像
		[SerializeField]
		private Sprite lockedIcon = null;

		// ソートのテキストオブジェクト
		[SerializeField]
		private MenuSortText sortText = null;

		// レシピの詳細
		[SerializeField]
		private MenuRecipeDetail recipeInfoFlame = null;

		// 1単語メモ
		[SerializeField]
		private MenuSingleWordMemo recipeMemo = null;

		// レシピピース
		[SerializeField]
		private MenuRecipePieceFlame pieceFlame = null;

		// 食材消費詳細
		[SerializeField]
		private MenuUseFoodsDetail useFoodDetail = null;

		// 食材内容詳細
		[SerializeField]
		private MenuRecipeContentsFood contentsFood = null;

		// LOCALIZE
		[SerializeField]
		private Color defaultTextColor = Color.white;

		/// <summary>
		/// Name colour for recipes not yet made; defaultTextColor is used once Available is true.
		/// </summary>
		[SerializeField]
		private Color blankTextColor = Color.white;

		/// <summary>
		/// Cached in Start and read by Update every frame.
		/// </summary>
		private DialogueManager dialogueManager = null;

		/// <summary>
		/// Text path for real recipe names, read from the LocalizedText on this object the first
		/// time OnEnable runs and kept after that.
		/// </summary>
		private LocalizedTextPath recipeNamePath;

		/// <summary>
		/// Rebuilds itemInfoList from scratch, sorts it and reports its count through
		/// CreateArrayLength.
		/// </summary>
		protected override void LoadMenuItem()
		{
			itemInfoList.Clear();

			List<Recipe> recipes = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

			// textReference is shared, so its path is switched for each recipe below and restored
			// after the loop, leaving later lookups with the path it had on entry.
			var orignalTextPath = textReference.TextPath;
			string blankText = "MainMenuRecipe_Item_Blank";
			for (int i = 0; i < recipes.Count; i++)
			{
				Recipe recipe = recipes[i];
				RecipeItemInfo itemInfo = new RecipeItemInfo(recipe);
				if (!itemInfo.Available)
				{
					bool isPieceAllLocked = IsPieceAllLocked(itemInfo.RecipeCondition);
					string keyText = recipe.localizedName.TextID;
					// If no piece is unlocked, the row shows the blank placeholder from the saved
					// original path. If at least one piece is unlocked, it shows the recipe's own
					// TextID looked up under recipeNamePath. Example: a recipe with only piece 2
					// unlocked gets its real name.
					string target = isPieceAllLocked ? blankText : keyText;
					textReference.TextPath = isPieceAllLocked ? orignalTextPath : recipeNamePath;
					textReference.TextID = target;

					string text = LocalizedTextRepository.Find(textReference);
					itemInfo.Name = text;
				}
				itemInfoList.Add(itemInfo);
			}

			// ソート
			MenuSortService.RecipeItemListSort(itemInfoList, sortText.CurrentType);

			textReference.TextPath = orignalTextPath;
			CreateArrayLength = itemInfoList.Count;
		}

		/// <summary>
		/// Row i is drawn from itemInfoList[i], so menuItems must not have more entries than
		/// itemInfoList.
		/// </summary>
		protected override void SetMenuItem()
		{
			for (int i = 0; i < menuItems.Length; i++)
			{
				bool isCompleted = itemInfoList[i].Available;
				bool isRecipeAllLocked = IsPieceAllLocked(itemInfoList[i].RecipeCondition);

				// 名前
				menuItems[i].SetName(itemInfoList[i].Name);

				// アイコン
				menuItems[i].Image.sprite = isRecipeAllLocked ? lockedIcon : itemInfoList[i].Icon;

				// 名前の色 (Blank Colorの指定)
				Color nameColor = isCompleted ? defaultTextColor : blankTextColor;
				menuItems[i].SetNameTextColor(nameColor);

				// タグ
				if (isCompleted)
				{
					// Three cases: made recipes get the Repaired tag, and recipes with every
					// fragment unlocked but not made get NotRepaired; both hide the piece viewer.
					// The rest show no tag and let the piece viewer show each piece's unlock
					// state.
					menuItems[i].TagImage.gameObject.SetActive(true);
					menuItems[i].SetTag(MenuItemElement.TagType.Repaired);

					// ピース
					MenuRecipePieceViewer viewer = menuItems[i].gameObject.GetComponent<MenuRecipePieceViewer>();
					viewer.SetActive(false);
				}
				else if (itemInfoList[i].RecipeCondition.AllFragmentUnlocked)
				{
					menuItems[i].TagImage.gameObject.SetActive(true);
					menuItems[i].SetTag(MenuItemElement.TagType.NotRepaired);

					// ピース
					MenuRecipePieceViewer viewer = menuItems[i].gameObject.GetComponent<MenuRecipePieceViewer>();
					viewer.SetActive(false);
				}
				else
				{
					// 未解放フラグが立っているなら、ピースの開示状況を伝える
					menuItems[i].TagImage.gameObject.SetActive(false);

					// ピース
					MenuRecipePieceViewer viewer = menuItems[i].gameObject.GetComponent<MenuRecipePieceViewer>();
					viewer.SetActive(true);
					viewer.SetInfo(itemInfoList[i].RecipePieceUnlocked);
				}
			}
		}

		/// <summary>
		/// Runs on every reopening: it restores the list object and the shared canvas, resets the
		/// sort, then rebuilds the list and the detail panes.
		/// </summary>
		private void OnEnable()
		{
			recipeListObj.SetActive(true);

			// メインメニュー アイコン
			commonCanvas.MainTitle.gameObject.SetActive(true);
			commonCanvas.MainTitle.SetTextID("MainMenuRecipe_Title");
			commonCanvas.SubTitle.gameObject.SetActive(true);
			commonCanvas.SubTitle.SetTextID("MainMenuRecipe_Parent");
			commonCanvas.MenuIcon.enabled = true;
			commonCanvas.MenuIcon.sprite = menuIcon;
			commonCanvas.MenuIcon.SetNativeSize();

			// Set before Initialize so the path is ready for name lookups during list setup.
			if (recipeNamePath == null)
			{
				recipeNamePath = GetComponent<LocalizedText>().TextPath;
			}

			sortText.SetNext(0);	// ソートの初期位置を指定しておく

			Initialize();

			UpdateInfo();
		}

		private void Start()
		{
			dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
		}

		private void Update()
		{
			if (dialogueManager.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0)
			{
				return;
			}

            // The food detail popup is modal: while it is active, only Cancel is handled, and it
            // closes the popup so NormalUpdate resumes on the next frame.
            if (useFoodDetail.gameObject.activeInHierarchy)
			{
				// 使用食材の詳細用
				if (InputHelper.GetButtonDown(InputAlias.Cancel))
				{
					useFoodDetail.gameObject.SetActive(false);
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
				}
			}
			else
			{
				NormalUpdate();
			}
		}

		// 詳細を更新する
		private void UpdateInfo()
		{
			// With an empty list there is nothing to show, and this also guards the index below.
			if (itemInfoList.Count <= 0)
			{
				return;
			}

			// 表示
			var itemInfo = itemInfoList[currentListIndex];
			bool isCompleted = itemInfo.Available;

			// 操作説明を先に
			var info = isCompleted ? "MenuRecipeCompleted" : "MenuRecipeDefault";
			commonCanvas.InputUIChanger.SetControllerUIs(info);

			if (isCompleted)
			{
				pieceFlame.gameObject.SetActive(false);
				recipeInfoFlame.gameObject.SetActive(true);

				recipeInfoFlame.SetRecipeInfo(itemInfo);

				// 食材内容
				contentsFood.SetRecipeInfo(itemInfo);

				// メモ
				recipeMemo.SetMemo(itemInfo.Recipe.localizedName.TextID);
			}
			else
			{
				// フラグメント
				pieceFlame.gameObject.SetActive(true);
				recipeInfoFlame.gameObject.SetActive(false);

				pieceFlame.SetInfo(itemInfo);
			}
		}

		private void NormalUpdate()
		{
			// Hands control back to the main menu: the main list is reactivated, and both the
			// recipe list object and this object are hidden, which stops this Update.
			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				mainMenuManager.SetMainMenuActive(true);
				recipeListObj.SetActive(false);
				gameObject.SetActive(false);
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
			}
			else if (itemInfoList.Count > 0)
			{
				// The detail popup opens only for made recipes; on an unfinished recipe the press
				// does nothing and plays no sound.
				if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove) || MouseClickOnSelectButton())
				{
					// 情報
					if (itemInfoList[currentListIndex].Available)
					{
						RecipeItemInfo itemInfo = itemInfoList[CurrentListIndex];
						useFoodDetail.SetInfo(itemInfo, true);
						useFoodDetail.gameObject.SetActive(true);
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
					}
				}
				else if (InputHelper.GetButtonDown(InputAlias.Sort))
				{
					// ソート
					sortText.SetNext(1);
					// SetNext(1) advances to the next sort type; Reload rebuilds the rows in the
					// new order, and UpdateInfo shows the row now under the cursor.
					Reload();
					UpdateInfo();
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				else
				{
					//選択中のボタンを上下左右でワープさせるために状態を更新
					InputHelper.Horizontal.Update();
					// The cursor checks run in this order: vertical, horizontal, mouse hover,
					// scroll bar click. The first one that moves the cursor refreshes the panes
					// and plays the cursor sound, and the rest are skipped for that frame.
					InputHelper.Vertical.Update();

					//アイテムカーソルを移動
					if (InputHelper.Vertical.PressedInterval())
					{
						if (UpdateListVertical())
						{
							UpdateInfo();
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						}
					}
					else if (InputHelper.Horizontal.PressedInterval())
					{
						if (UpdateListHorizontal())
						{
							UpdateInfo();
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						}
					}
					else if (UpdateMouseOverlapCursorIndex(false))
					{
						UpdateInfo();
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
					}
					else if (UpdateScrollBarClick())
					{
						UpdateInfo();
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
					}
				}
			}
		}

		// レシピピースがすべてLock状態かを返す
		private bool IsPieceAllLocked(RecipeCondition condition)
		{
			// Fragments 0 to 3 are checked, and the method returns true only when none of them is
			// unlocked. Example: pieces 0 and 1 locked and piece 2 unlocked returns false at i =
			// 2.
			int pieceCount = 4; // ピースの数は4つなので

			for (int i = 0; i < pieceCount; i++)
			{
				if (condition.FragmentUnlocked(i))
				{
					return false;	// フラグが1つでも有効であるならfalse
				}
			}

			return true;
		}

		// NEWアイコンの出る条件
		public bool IsShowNotification()
		{
			// Made recipes are skipped, and the method returns true at the first recipe with every
			// fragment unlocked that is not yet made. Example: A made, B with two pieces, C with
			// all four pieces and not made gives true at C. If no recipe qualifies, or the list is
			// empty, it returns false.
			List<Recipe> recipes = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

			foreach (Recipe recipe in recipes)
			{
				RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);

				// 製作済みのものは除く
				if (condition.Available)
				{
					continue;
				}

				// 未解放のレシピ
				if (condition.AllFragmentUnlocked)
				{
					return true;
				}
			}

			return false;
		}
	}
}
