/*
 * Runs the top-level menu of the menu scene: a vertical list of MainMenuItemElement entries whose
 * cursor moves by keys or mouse hover. Choosing an entry activates that entry's corresponding
 * screen and hides this menu through SetMainMenuActive(false). Those screens call
 * SetMainMenuActive(true) to return, which runs Initialize again. The static DefaultMenuIndex,
 * when not negative, makes Start jump straight into that entry. Cancel closes the whole overlay
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>
	/// メインメニュー関連のスクリプト。
	/// </summary>
	public class MainMenuListManager : MonoBehaviour
	{
		[SerializeField] int	viewStatusProgress = 10240;		// ステータスが表示される進行度
		[SerializeField] MainMenuItemElement[] menuItemList;	// メニューにある各要素
		// 選択されたことを知らせるカーソル
		[SerializeField] private RectTransform cursor;
		[SerializeField] private GameObject menuMainObj;
        [SerializeField] private MenuCommonCanvasSetter commonCanvas;
        [SerializeField] private Sprite flameIcon;
        [SerializeField] private MenuPageViewController statusManager;

        int                           currentIndex = 0;		// 現在選択されているインデックス
        /// <summary>
        /// Last hovered index, -1 when none, so a mouse that stays still does not pull the cursor
        /// back after keyboard moves.
        /// </summary>
        private int mouseOverlapMenuCursorIndex = -1;       // 直前までマウスが重なっていたメニューのindex
        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

        /// <summary>
        /// Static, so it outlives this scene; -1, the initial value, means the menu itself opens
        /// rather than a section.
        /// </summary>
        private static int mainMenuDefaultIndex = -1;

		/// <summary>
		/// メニュー画面の表示状態を変更する。
		/// </summary>
		public void SetMainMenuActive(bool isActive)
		{
			gameObject.SetActive(isActive);
			this.menuMainObj.SetActive(isActive);

			// The status view is shown or hidden together with the menu, with viewStatusProgress
			// passed along.
			statusManager.SetActiveStatusView(isActive, viewStatusProgress);

			if(isActive)
			{
				Initialize();
			}
		}
		
		/// <summary>
		/// メニューを閉じる
		/// </summary>
		public void CloseMainMenu()
		{
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
			SceneSequencer.RemoveScene(this.gameObject.scene.path);
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
			SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCloseMenu);
		}
		
		void Awake()
		{
			SceneSequencer.ResolveMultipleAudioListener();
		}

		void Start()
		{
			this.mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			// Selector slots are sized to the entry count and registered in the same order, so a
			// selector index equals a menuItemList index.
			this.mouseOverlapMenuCursorSelector.Resize(this.menuItemList.Length);
			for (int i = 0; i < this.menuItemList.Length; i++)
			{
				MouseOverlapMenu menu = this.menuItemList[i].GetComponentInChildren<MouseOverlapMenu>();
				this.mouseOverlapMenuCursorSelector.Add(menu, i);
			}
			
			Initialize();
			SetCursor();
			statusManager.SetActiveStatusView(true, viewStatusProgress);

			// Runs after setup, so a default section hides a menu that is already initialized.
			OpenDefaultMenu();

			SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kOpenMenu);
		}

		/// <summary>
		/// フレームごとの処理
		/// </summary>
		void Update() {

            // No input is handled while the status view animates.
            if(statusManager.IsInAnimation){ return; }

            InputHelper.Vertical.Update();
			// キャンセルボタンが押された時
			if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
				CloseMainMenu();
			}
			// 決定ボタンが押された時
			else if (InputHelper.GetButtonDown(InputAlias.Decide) || MouseClickOnSelectButton()) {
                // 選んだものに対応したオブジェクトをアクティブに
                menuItemList [currentIndex].SetEnalbeCorrespondObj (true);
				SetMainMenuActive(false);
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
			}
			// 十字ボタンの上下が押された時
			else if (InputHelper.Vertical.PressedInterval()) {
				// Negative vertical input increments the index; the wrap keeps it in range, e.g.
				// with 5 entries, moving up from 0 gives (-1 + 5) % 5 = 4.
				currentIndex += (InputHelper.Vertical.Current < 0) ? 1 : -1;
				currentIndex = (currentIndex + menuItemList.Length) % menuItemList.Length;
				SetCursor();
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
			else if (UpdateMouseOverlapCursorIndex ())
			{
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            // ステータス画面の更新。
            else { statusManager.StatusUpdate(); }
		}

		public static int DefaultMenuIndex
		{
			get { return mainMenuDefaultIndex; }
			set{ mainMenuDefaultIndex = value; }
		}


		/// <summary>
		/// 初期化。
		/// </summary>
		void Initialize() {
            // メニューの共通UIをセットする。
            this.commonCanvas.InputUIChanger.SetControllerUIs("MenuMain");
            this.commonCanvas.MainTitle.gameObject.SetActive(true);
            this.commonCanvas.MainTitle.SetTextID("MainMenu_Title");
            this.commonCanvas.SubTitle.gameObject.SetActive(false);
            this.commonCanvas.MenuIcon.gameObject.SetActive(true);
            this.commonCanvas.MenuIcon.sprite = this.flameIcon;
            this.commonCanvas.MenuIcon.SetNativeSize();
			
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
			
			// お知らせ通知を行うアイコンの更新処理。
			SetNotificationIcons();
		}
		
		/// <summary>
		/// デフォルトのメニューを開く
		/// </summary>
		private void OpenDefaultMenu()
		{
			if(mainMenuDefaultIndex < 0)
			{
				return;
			}
			this.currentIndex = mainMenuDefaultIndex;
			this.SetCursor();
			this.menuItemList[currentIndex].SetEnalbeCorrespondObj(true);
			SetMainMenuActive(false);
		}

		/// <summary>
		/// カーソルをセットする。
		/// </summary>
		void SetCursor() {
			// Select(true) goes only to the current entry, and the cursor jumps to that entry's
			// local position.
			for(int i = 0; i < menuItemList.Length; i++) {
				bool isSelected = (i == currentIndex);
				menuItemList[i].Button.Select(isSelected);
				if(isSelected)
				{
					this.cursor.localPosition = this.menuItemList[i].transform.localPosition;
				}
			}
		}

		/// <summary>
		/// お知らせ通知を行うアイコンの更新処理。
		/// </summary>
		void SetNotificationIcons() {
			foreach (MainMenuItemElement element in this.menuItemList) {
				var          correspondObj  = element.CorrespondObj;
				// Entries whose corresponding object has no IMenuElement keep their icon as it is.
				IMenuElement menuCorrespond = correspondObj.GetComponent<IMenuElement>();
				if (menuCorrespond != null) {
					bool isShowNotification = menuCorrespond.IsShowNotification ();
					element.SetNotificationIcon (isShowNotification);
				}
			}
		}

		/// <summary>
		/// マウスのポイント位置とマウスクリックがアイテムを選択する？
		/// </summary>
		public bool MouseClickOnSelectButton ()
		{
			return this.mouseOverlapMenuCursorSelector.PointClick (this.currentIndex);
		}
	
		/// <summary>
		/// マウスが直前まで重なっているメニューindexを更新する
		/// </summary>
		/// <returns>カーソル位置が変わったかどうか</returns>
		private bool UpdateMouseOverlapCursorIndex ()
		{
			int oldIndex = this.currentIndex;
			int mouseIndex = this.mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			// The cursor follows the mouse only when it hovers a new entry: if the mouse stays on
			// entry 2 after the keys moved the cursor to 3, mouseIndex equals the stored 2 and
			// nothing changes.
			if (mouseIndex >= 0 && this.mouseOverlapMenuCursorIndex != mouseIndex)
			{
				this.currentIndex = mouseIndex;
				SetCursor ();
			}
			this.mouseOverlapMenuCursorIndex = mouseIndex;
			
			// True only when the cursor really moved, which is when Update plays the move sound.
			return oldIndex != this.currentIndex;
		}
	}
}
