/*
 * Runs the recipe list menu scene. LoadMenuItem wraps every available recipe in itemInfoList,
 * filters it into currentItemInfoList for the active tab (all, cooked at least once, or cafe menu)
 * and sorts the filtered list. Update routes input either to the ingredient panel or to
 * ListUpdate, which drives tabs, sorting, cursor movement and the food-detail mode. The static
 * prev fields outlive the scene. DoCooking saves them and Start restores them, so the menu reopens
 * on the same tab, sort and cursor after cooking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
	/// <summary>
	/// レシピリストの表示と処理を管理する
	/// </summary>
	public class RecipeListManager : ItemListVertical<MenuItemElement> {

		/// <summary>
		/// Static, so the value persists when this scene is removed and loaded again.
		/// </summary>
		static int prevIndex = 0;

		static MenuSortText.SortType prevSortType = MenuSortText.SortType.ID;

		static RecipeType prevRecipeType = RecipeType.BaseRecipe;

		/// <summary>
		/// 可視化するオブジェクトのリスト
		/// </summary>
		[SerializeField]
		GameObject moveObjParent;

		/// <summary>
		/// UIが移動する始点の座標
		/// </summary>
		[SerializeField]
		Vector3 moveFrom = new Vector3(0f, 0f, 0f);

		/// <summary>
		/// UIが移動する終点の座標
		/// </summary>
		[SerializeField]
		Vector3 moveTo = new Vector3(-690f, 0f, 0f);

		/// <summary>
		/// レシピ詳細情報の表示管理をするスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuRecipeDetail recipeDetail;

		/// <summary>
		/// 食材詳細情報の表示管理をするスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuFoodDetail foodDetail;

		/// <summary>
		/// 一言メモの表示管理をするスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuSingleWordMemo singleWordMemo;

		/// <summary>
		/// 使用食材の表示管理をするスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuUseFoodsDetail useFoodDetail;

		/// <summary>
		/// タブアイコンの管理をするスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuTabIconSetter recipeTabIcon;

		/// <summary>
		/// Scene added by DoCooking in place of this one.
		/// </summary>
		[SerializeField, Scene]
		string cookScenePath = string.Empty;

		/// <summary>
		/// ダイアログ機能クラス
		/// </summary>
		DialogueManager dialogueManager;

		/// <summary>
		/// Prefab assigned to the cook confirmation dialog.
		/// </summary>
		[SerializeField]
		GameObject dialogPrefab;

		/// <summary>
		/// 共通で必要になる情報
		/// </summary>
		[SerializeField]
		MenuCommonCanvasSetter menuCommonCanvas;

		/// <summary>
		/// 画面の表示アニメーションを操作するクラスへの参照
		/// </summary>
		[SerializeField]
		GUIAnimationManager guiAnimManager;

		/// <summary>
		/// ソート名を表示するスクリプトへの参照
		/// </summary>
		[SerializeField]
		MenuSortText sortText;

		/// <summary>
		/// レシピのカテゴリ
		/// </summary>
		RecipeType currentRecipeType;

		/// <summary>
		/// メニューに表示するレシピ情報のリスト
		/// </summary>
		List<RecipeItemInfo> itemInfoList = new List<RecipeItemInfo>();

		/// <summary>
		/// メニューに表示する現在指定しているレシピ情報のリスト
		/// </summary>
		List<RecipeItemInfo> currentItemInfoList = new List<RecipeItemInfo>();

		/// <summary>
		/// レシピのカテゴリ
		/// </summary>
		public enum RecipeType {
			/// <summary>
			/// Declaration order defines tab cycling in ChangeRecipe. The int values are also used
			/// directly as tab indexes by ChangeRecipeDirect and UpdateClickChangeCategory.
			/// </summary>
			BaseRecipe,
			LatestRecipe,
			CafeRecipe,
		}

		/// <summary>
		/// 現在指している料理情報を返す
		/// </summary>
		public RecipeItemInfo GetCurrentRecipe() {
			// Indexes the filtered list, so callers need a non-empty current tab.
			return currentItemInfoList[currentListIndex];
		}

		/// <summary>
		/// 現在の表示モードを返す
		/// </summary>
		public RecipeType CurrentRecipeType {
			get { return currentRecipeType; }
		}

		/// <summary>
		/// 自分自身を破棄する
		/// </summary>
		public void RemoveScene() {
			// The overlay flag and blur are cleared before the scene is removed, so they do not
			// stay set afterwards.
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;

			// ブラーエフェクトを切る
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
			SceneSequencer.RemoveScene(gameObject.scene.path);
		}

		/// <summary>
		/// 表示アニメーションが完了したタイミングで呼び出される
		/// </summary>
		public void OnShowAnimComplete() {

			SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.OpenCookMenu, DialogueManager.Timing.NoWait);
		}

		/// <summary>
		/// 自身の有効化とリストの表示・移動
		/// </summary>
		public void SetEnable() {
			// Reverses SetDetailOfFood: re-enables list input, restores the memo and tab icons,
			// hides the ingredient panel and slides the UI back in.
			base.enabled = true;
			useFoodDetail.gameObject.SetActive(false);
			singleWordMemo.gameObject.SetActive(true);
			recipeTabIcon.gameObject.SetActive(true);
			menuCommonCanvas.MainTitle.SetTextID("RecipeList_Title01");
			menuCommonCanvas.SubTitle.gameObject.SetActive(false);

			// UIを移動
			Move(true);
		}

		/// <summary>
		/// 料理の作成処理
		/// </summary>
		public void DoCooking() {
			// Snapshot taken before the scene is removed, so the next Start restores it.
			prevIndex = currentListIndex;
			prevSortType = sortText.CurrentType;
			prevRecipeType = currentRecipeType;

			// The chosen recipe is handed to CookActionParam before the scene swap, so the cook
			// scene can read it.
			SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe = currentItemInfoList[currentListIndex].Recipe;
			SceneSequencer.RemoveScene(gameObject.scene.path);
			SceneSequencer.AddScene(cookScenePath);

			// 他のシーンが使っているブラーエフェクトを切る
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);

			SingletonMonoBehaviour<BGMManager>.Instance.PauseBGM();
		}

		/// <summary>
		/// 調理可能かどうかを返却する
		/// </summary>
		public bool IsCookEnable() {
			return GetCurrentRecipe().IsCooking;
		}

		/// <summary>
		/// 作成ダイアログを生成する
		/// </summary>
		public void CreateCookDialogue() {
			RecipeItemInfo recipe = currentItemInfoList[currentListIndex];
			DialogueElement dialogueElement = new DialogueElement();

			// 状態に応じて、ダイアログで表示する本文とYes/Noボタンの表記を取得する
			string text = string.Empty;
			// The shared textReference is re-pointed before each lookup, so each Find must run
			// before the next TextID change.
			textReference.TextID = "RecipeList_DialogText";
			text = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "RecipeList_DialogYes";
			string okTx = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "RecipeList_DialogNo";
			string cancelTx = LocalizedTextRepository.Find(textReference);

			dialogueElement.MessageText = string.Format(text, recipe.Name);
			dialogueElement.AddDialogueButton(okTx);
			dialogueElement.AddDialogueButton(cancelTx);
			// Yes is the default; DialogueCallback treats index 0 as Yes.
			dialogueElement.DefaultIndex = 0;

			dialogueElement.SetOnEnterCallback(DialogueCallback);

			dialogueElement.Prefab = dialogPrefab;

			menuCommonCanvas.InputUIChanger.SetControllerUIs("RecipeListCookDialog");
			dialogueManager.SetDialogue(dialogueElement, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void Awake() {
			base.Awake();

			SceneSequencer.ResolveMultipleAudioListener();
		}

		/// <summary>
		/// 起動毎の初期化処理
		/// </summary>
		void Start() {
			dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;

			// Tab and sort are restored before Initialize and SetStartIndex, so the previous tab,
			// order and cursor come back together.
			currentRecipeType = prevRecipeType;
			sortText.SetType(prevSortType);
			Initialize();
			SetStartIndex(prevIndex, currentItemInfoList.Count);
			SetInfo();

			// タイトル表示初期化
			menuCommonCanvas.MainTitle.SetTextID("RecipeList_Title01");
			menuCommonCanvas.SubTitle.gameObject.SetActive(false);

			// メニュー情報をセット
			menuCommonCanvas.InputUIChanger.SetControllerUIs("RecipeListTop");

			// 入場アニメーション開始
			guiAnimManager.ShowAll();

			// ブラーエフェクトを掛ける
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
			// The overlay flag set here is cleared again in RemoveScene.
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;

			// SE
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kOpenMenu);
		}

		/// <summary>
		/// フレーム毎の更新処理。入力関連。
		/// </summary>
		void Update() {
			// 使用食材の情報を表示しているとき
			if (useFoodDetail.gameObject.activeInHierarchy) {
				// （入力）キャンセル
				if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
					useFoodDetail.gameObject.SetActive(false);
					menuCommonCanvas.InputUIChanger.SetControllerUIs("RecipeListTop");

					// SE
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
				}
			} else {
				ListUpdate();
			}
		}

		/// <summary>
		/// Checks run in priority order: open dialog, running animation, Cancel, tab switching,
		/// then list actions. Each handled action ends this frame's processing.
		/// </summary>
		public void ListUpdate() {
			// 【ダイアログ表示中は、以降の操作を無視する】
			if (dialogueManager.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0) {
				return;
			}
			// 【表示アニメーション中は、以降の操作を無視する】
			if (!guiAnimManager.IsIdle()) {
				return;
			}

			// （入力）キャンセル（重複した時のためにキャンセルは最初に配置）
			if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// アニメーション開始
				guiAnimManager.HideAll(true, true);
				// SE
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCloseMenu);
			} else {
				// レシピが無い場合のカーソル移動処理などはスルー
				if (itemInfoList.Count > 0) {
					// （入力）カテゴリー切り替え（Right）
					if (InputHelper.PageRightDown()) {
						// カテゴリー（種類）を切り替え
						ChangeRecipe(1);
						// SE
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						// Tab switching is gated on having any recipe at all, not on the current
						// tab. This lets the player leave an empty tab, while the list actions
						// below stop at the empty-tab check.
						return;
					}
					// （入力）カテゴリー切り替え（Left）
					else if (InputHelper.PageLeftDown()) {
						// カテゴリー（種類）を切り替え
						ChangeRecipe(-1);
						// SE
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						return;
					} else if (UpdateClickChangeCategory()) {
						// SE
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						return;
					}
				}

				// リストが空なら早期リターン
				if (currentItemInfoList.Count <= 0) { return; }

				// （入力）項目選択（決定）
				if (InputHelper.GetButtonDown(InputAlias.Decide) || MouseClickOnSelectButton()) {
					// 食材詳細を表示する
					SetDetailOfFood();

					// SE
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
				}
				// （入力）情報表示（使用食材の確認）
				else if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove)) {
					// Only the base tab passes true to the ingredient panel.
					bool isBaseRecipe = currentRecipeType == RecipeType.BaseRecipe;
					useFoodDetail.SetInfo(GetCurrentRecipe(), isBaseRecipe);
					useFoodDetail.gameObject.SetActive(true);
					menuCommonCanvas.InputUIChanger.SetControllerUIs("UseFoodDetail");

					// SE（料理決定と同じSE）
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
				}
				// （入力）並び順の切り替え
				else if (InputHelper.GetButtonDown(InputAlias.Sort)) {
					// ソートの種類を切り替え
					sortText.SetNext(1);
					// After the sort type advances, the list is reloaded and the detail panels are
					// refreshed for the cursor.
					Reload();
					SetInfo();

					// SE
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				} else {
					// 押下間隔判定
					InputHelper.Vertical.Update();
					InputHelper.Horizontal.Update();

					// カーソルの移動処理
					// 縦方向
					if (InputHelper.Vertical.PressedInterval()) {
						if (UpdateListVertical()) {
							SetInfo();

							// SE
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						}
					}
					// 横方向
					else if (InputHelper.Horizontal.PressedInterval()) {
						if (UpdateListHorizontal()) {
							SetInfo();

							// SE
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						}
					} else if (UpdateMouseOverlapCursorIndex(false)) {
						SetInfo();

						// SE
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
					} else if (UpdateScrollBarClick()) {
						SetInfo();

						// SE
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
					}
				}
			}
		}

		/// <summary>
		/// メニューに表示する項目の読み込み処理。
		/// </summary>
		protected override void LoadMenuItem() {
			// Rebuilds from scratch on each load. Sorting applies to the filtered list, and
			// CreateArrayLength follows its count.
			itemInfoList.Clear();
			List<Recipe> list = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.FindAvailableResipes();
			for (int i = 0; i < list.Count; ++i) {
				Recipe recipe = list[i];
				RecipeItemInfo recipeInfo = new RecipeItemInfo(recipe);
				itemInfoList.Add(recipeInfo);
			}
			// When no recipes are available, UpdateRecipeFromType returns before clearing, and
			// currentItemInfoList keeps its previous contents.
			UpdateRecipeFromType();
			MenuSortService.RecipeItemListSort(currentItemInfoList, sortText.CurrentType);
			CreateArrayLength = currentItemInfoList.Count;
		}

		/// <summary>
		/// メニューに表示する項目の内容を更新する処理。アイコン画像や名称など
		/// </summary>
		protected override void SetMenuItem() {
			// レシピがない場合の詳細オブジェクトの非表示じゃ
			if (menuItems.Length == 0) {
				// With no rows, the recipe detail panel is hidden entirely.
				recipeDetail.gameObject.SetActive(false);
			} else {
				recipeDetail.gameObject.SetActive(true);

				for (int i = 0; i < menuItems.Length; i++) {
					// Each row is filled from the same index of currentItemInfoList, which relies
					// on there being no more rows than filtered entries.
					RecipeItemInfo info = currentItemInfoList[i];
					menuItems[i].SetName(info.Name);
					menuItems[i].Image.sprite = info.Icon;

					// A cafe tag is only ever set here, never cleared.
					if (info.IsCafeMenuRecipe) {
						menuItems[i].SetTag(MenuItemElement.TagType.Cafe);
					}
					// On the base tab every name uses the enabled colour; other tabs colour by
					// IsCooking.
					bool isEnable = currentRecipeType == RecipeType.BaseRecipe ? true : info.IsCooking;
					menuItems[i].SetNameTextColor(isEnable);
				}
			}
		}

		/// <summary>
		/// 現在の表示モードを切り替える
		/// </summary>
		/// <param name="sign">1で正方向に、-1で負方向に進む</param>
		void ChangeRecipe(int sign) {
			// Wraps around the enum. CafeRecipe (2) + 1 gives (3 + 3) % 3 = 0, BaseRecipe;
			// BaseRecipe - 1 gives (-1 + 3) % 3 = 2, CafeRecipe. The out-of-range value briefly
			// stored in currentRecipeType is replaced in ChangeRecipeDirect.
			int typeArrayLength = System.Enum.GetNames(typeof(RecipeType)).Length;
			currentRecipeType = (RecipeType)((int)currentRecipeType + sign);
			int num = ((int)currentRecipeType + typeArrayLength) % typeArrayLength;
			ChangeRecipeDirect(num);
		}

		void ChangeRecipeDirect(int recipeType) {
			currentRecipeType = (RecipeType)recipeType;
			Initialize();
			SetInfo();
		}

		/// <summary>
		/// リストの中から現在の表示モードに合わせてレシピの表示
		/// </summary>
		void UpdateRecipeFromType() {
			// リストがないと動作不能
			if (itemInfoList.Count <= 0) { return; }

			// Each tab sets its header text and calls a per-item Set*Info that changes the shared
			// RecipeItemInfo objects themselves, so switching tabs re-prepares them.
			currentItemInfoList.Clear();
			switch (currentRecipeType) {
				case RecipeType.BaseRecipe:
					textReference.TextID = "RecipeList_Header07";
					for (int i = 0; i < itemInfoList.Count; i++) {
						itemInfoList[i].SetBaseRecipeInfo(true);
						currentItemInfoList.Add(itemInfoList[i]);
					}
					break;
				case RecipeType.LatestRecipe:
					textReference.TextID = "RecipeList_Header16";
					for (int i = 0; i < itemInfoList.Count; i++) {
						if (itemInfoList[i].IsCookedEvenOnce) {
							itemInfoList[i].SetLatestRecipeInfo();
							currentItemInfoList.Add(itemInfoList[i]);
						}
					}
					break;
				case RecipeType.CafeRecipe:
					textReference.TextID = "RecipeList_Header17";
					for (int i = 0; i < itemInfoList.Count; i++) {
						if (itemInfoList[i].IsCafeMenuRecipe) {
							itemInfoList[i].SetCafeMenuRecipeInfo();
							currentItemInfoList.Add(itemInfoList[i]);
						}
					}
					break;
			}
			string label = LocalizedTextRepository.Find(textReference);
			// The enum name is the key for the tab icon, paired with the localized header.
			string jsonKey = currentRecipeType.ToString();
			recipeTabIcon.SetIconFromID(jsonKey, label);
		}

		/// <summary>
		/// リストの表示内容の更新を行う。
		/// </summary>
		void SetInfo() {
			// An empty tab leaves the detail panels showing whatever they held before.
			if (currentItemInfoList.Count <= 0) {
				return;
			}
			RecipeItemInfo info = currentItemInfoList[currentListIndex];
			recipeDetail.SetRecipeInfo(info);
			foodDetail.SetRecipeInfo(info);
			singleWordMemo.SetMemo(info.Recipe.localizedName.TextID);
		}

		/// <summary>
		/// Disabling this component stops its Update, handing input to foodDetail until SetEnable
		/// is called. The list slides out to moveTo.
		/// </summary>
		void SetDetailOfFood() {
			base.enabled = false;
			singleWordMemo.gameObject.SetActive(false);
			recipeTabIcon.gameObject.SetActive(false);
			foodDetail.SetEnable(true, true);
			Move(false);
			menuCommonCanvas.InputUIChanger.SetControllerUIs("RecipeListSetFood");
		}

		/// <summary>
		/// UIを移動
		/// </summary>
		void Move(bool isIn) {
			// Sliding in goes to moveFrom and sliding out goes to moveTo, over 0.6 s in local
			// space.
			Vector3 to = isIn ? moveFrom : moveTo;
			iTween.MoveTo(moveObjParent, iTween.Hash(
				"position", to,
				"islocal", true,
				"time", 0.6f,
				"ignoretimescale", PauseManager.IsPaused));
		}

		/// <summary>
		///	作成ダイアログのボタン押下コール
		/// </summary>
		void DialogueCallback(int buttonIndex) {
			// 0:Yes
			if (buttonIndex == 0) {
				DoCooking();
			}
			// 1:No
			else {
				foodDetail.OnCookCancel();
			}
			menuCommonCanvas.InputUIChanger.SetControllerUIs("RecipeListSetFood");
		}

		/// <summary>
		/// A negative index means no tab was clicked, and clicking the tab already shown is
		/// ignored.
		/// </summary>
		public bool UpdateClickChangeCategory() {
			int categoryIndex = recipeTabIcon.GetClickCategory();
			if (categoryIndex >= 0 && categoryIndex != recipeTabIcon.CurrentIndex) {
				ChangeRecipeDirect(categoryIndex);
				return true;
			}
			return false;
		}
	}
}
