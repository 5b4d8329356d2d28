/*
 * Runs the main menu page listing the player's dishes, which can be given to the dragon or thrown
 * away. On enable it sets titles, icon and controller guide, then applies the current category.
 * While no standard dialogue is open, each frame it handles cancel, category paging, then list
 * input. Deciding opens a dialogue whose buttons depend on two progress ranges. The chosen button
 * either gives the dish after several checks or throws it.
 */
namespace BRIMELIN {
using UnityEngine;

/// <summary>
/// ドラゴンにたべさすリストのメインメニュー
/// </summary>
public class MainMenuCookingListManager : MonoBehaviour
{
    [SerializeField]
    private MainMenuListManager      mainMenuManager;

    [SerializeField]
    private GameObject   menuCookingObj;

    [SerializeField]
    private MenuCommonCanvasSetter commonCanvas;

    [SerializeField]
    private Sprite                   menuIcon;

    [SerializeField]
    private MenuPlayerDishList    playerDishList;

    [SerializeField]
    private LocalizedTextReference       textReference;

    [SerializeField]
    private GameObject                   textOnlyPopup;

    [SerializeField]
    private MenuCategoryChanger     categoryChanger;

    [SerializeField]
    private ProgressRangeHolder throwDisableRange;

    [SerializeField]
    private ProgressRangeHolder giveDishDisableRange;

    [SerializeField]
    private string naviNameDefault = string.Empty;

    [SerializeField]
    private string naviNameLimited = string.Empty;


    private void OnEnable()
    {
        // 自分自身のゲームオブジェクトをアクティブにする
        menuCookingObj.SetActive( true );

        // Inside giveDishDisableRange giving is unavailable, and the limited controller guide is
        // shown instead of the default one.
        bool isShowNavi = MainProgressCheckerMulti.CheckWithin( giveDishDisableRange );

        var naviName = !isShowNavi ? naviNameDefault : naviNameLimited;
        commonCanvas.InputUIChanger.SetControllerUIs( naviName );

        commonCanvas.MainTitle.gameObject.SetActive (true);
        commonCanvas.MainTitle.SetTextID ( "MainMenuCooking_Title" );

        commonCanvas.SubTitle.gameObject.SetActive (true);
        commonCanvas.SubTitle.SetTextID ( "MainMenuCooking_Parent" );

        commonCanvas.MenuIcon.enabled    = true;
        commonCanvas.MenuIcon.sprite     = menuIcon;
        commonCanvas.MenuIcon.SetNativeSize();

        // This ends in OnChangeCategory, which filters and rebuilds the list for the current tab.
        ChangeCategory( 0 );
    }

    /// <summary>
    /// ゲームオブジェクトがアクティブな状態で毎フレーム実行される更新処理
    /// </summary>
    private void Update()
    {
        // メッセージウインドウが出ているときには表示しない
        if ( SingletonMonoBehaviour< DialogueManager >.Instance.GetCurrentDialogueCount( DialogueManager.DialogType.Standard ) != 0 )
        {
            return;
        }
         
        if ( InputHelper.GetButtonDown( InputAlias.Cancel ) )
        {
            // A non-negative DefaultMenuIndex closes the whole main menu; otherwise control
            // returns to the parent menu list.
            if ( MainMenuListManager.DefaultMenuIndex >= 0 )
            {
                // メインメニューを閉じる
                mainMenuManager.CloseMainMenu();
            }
            else
            {
                // 親メニューを表示状態にする
                mainMenuManager.SetMainMenuActive( true );

                // 自分自身のゲームオブジェクトを非表示状態にする
                menuCookingObj.SetActive( false );

                gameObject.SetActive( false );

                SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kCancelMenuContents );
            }
        }
        else if ( InputHelper.PageRightDown ( ) )
        {
            // カテゴリを切り替える
            ChangeCategory( 1 );

            SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
        }
        else if ( InputHelper.PageLeftDown( ) )
        {
            // カテゴリを切り替える
            ChangeCategory( -1 );

            SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
        }
        else if ( categoryChanger.UpdateClickChangeCategoryDish() )
        {
            // カテゴリ設定変更を反映す
            OnChangeCategory();
            SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
        }
        else if ( playerDishList.ItemInfoList.Count > 0 )
        {
            // List input is read only when the filtered list has items: decide or a click on the
            // select button opens the dialogue, sort reorders, and otherwise keys, hover and
            // scroll bar move the cursor.
            if( InputHelper.GetButtonDown( InputAlias.Decide ) || playerDishList.MouseClickOnSelectButton() == true )
            {
                CreateDialogue ();
            }
            else if( InputHelper.GetButtonDown( InputAlias.Sort ) )
            {
                playerDishList.SortItems( 1 , true );
                SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
            }
            else
            {
                //　カーソル更新
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();
                // Vertical is checked first, so a frame with both axes held moves only vertically;
                // mouse and scroll bar are read only when no key repeat fired.
                if ( InputHelper.Vertical.PressedInterval () )
                {
                    playerDishList.UpdateListVertical();
                    SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
                }
                else if ( InputHelper.Horizontal.PressedInterval () )
                {
                    playerDishList.UpdateListHorizontal();
                    SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
                }
                else if ( playerDishList.UpdateMouseOverlapCursorIndex() )
                {
                    SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
                }
                else if ( playerDishList.UpdateScrollBarClick() )
                {
                    SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kMoveMenuCursor );
                }
            }
        }
    }
	

    private void CreateDialogue ()
    {
        //　カーソルの位置を取得
        int index = playerDishList.CurrentListIndex;
        int count = playerDishList.ItemInfoList.Count;

        // どちらとも出来ないなら何もしない
        bool isCreate = false;

        // Only an index inside the list opens a dialogue.
        if ( index < count )
        {
            // 通常のダイアログ
            DialogueElement element = new DialogueElement();

            // Buttons are added in the order give, then throw, each only outside its disable
            // range; with neither, the method returns without a dialogue.
            if ( !MainProgressCheckerMulti.CheckWithin( giveDishDisableRange ) )
            {
                textReference.TextID = "MainMenuCooking_Dialogue01";
                string menuStr01 = LocalizedTextRepository.Find ( textReference );
                element.AddDialogueButton ( menuStr01 );
                isCreate = true;
            }

            if ( !MainProgressCheckerMulti.CheckWithin( throwDisableRange ) )
            {
                textReference.TextID = "MainMenuCooking_Dialogue02";
                string menuStr02 = LocalizedTextRepository.Find ( textReference );
                element.AddDialogueButton ( menuStr02 );
                isCreate = true;
            }

            // どちらとも出来ないなら以下の処理は何もしない
            if ( !isCreate )
            {
                return;
            }

            element.SpriteName = "MainMenuSubWindow_2";
            element.SetOnEnterCallback ( DialogueCallback );

            // The dialogue sits to the right of the cursor by half of WidthInterval plus 240,
            // measured from the cursor's summed anchored position.
            Vector3 v = new Vector3( playerDishList.WidthInterval / 2f + 240 , 0 , 0 );
            element.DialoguePosition = playerDishList.CursorAnchoredPos() + v;

            SingletonMonoBehaviour< DialogueManager >.Instance.SetDialogue ( element , DialogueManager.Timing.NoWait , DialogueManager.DialogType.Standard );

            // The guide is switched while the dialogue is open; both callbacks set it back to the
            // default.
            commonCanvas.InputUIChanger.SetControllerUIs( "CookingList" );
        }
    }


    private void DialogueCallback ( int buttonIndex )
    {
        // あげるボタンが無い場合は捨てるボタンが先頭になる
        if ( buttonIndex >= 0 && MainProgressCheckerMulti.CheckWithin( giveDishDisableRange ) )
        {
            // Without the give button, button 0 is throw, so the index is shifted to match the
            // cases; negative values stay below 0 and reach the default branch.
            buttonIndex++;
        }

        switch ( buttonIndex )
        {
            //　ドラゴンにアイテムをあげる
            case 0:
                //   あげた処理
                if ( IsGiveDishPossible() )
                {
                    // メニューを閉じる
                    CloseMenu();

                    // あげたのでストックから無くす
                    playerDishList.ThrowItem();

                    // クエスト用の処理を渡す
                    SceneList checkScene = SingletonMonoBehaviour< QuestExecuter >.Instance.OnGiveDragonDish();
                    // A non-null scene from the quest executer replaces the normal give handling,
                    // and the method returns at once without resetting the guide.
                    if ( checkScene != null )
                    {
                        SingletonMonoBehaviour< SceneSequencer >.Instance.StartChangeScene( checkScene );
                        return;
                    }
                    else
                    {
                        // あげた処理を呼び出し
                        SingletonMonoBehaviour< GiveDragonDishManager >.Instance.GiveDishCall();
                    }
                }

                break;

            // 捨てる
            case 1:
                playerDishList.ThrowItem();
                break;

            default:
                Debug.Log( "Cancel" );
                break;
        }

        commonCanvas.InputUIChanger.SetControllerUIs( naviNameDefault );
    }

    private void WarningDialogueCallback( int buttonIndex )
    {
        commonCanvas.InputUIChanger.SetControllerUIs( naviNameDefault );
    }

    private void CloseMenu ()
    {
        // ドラゴンメニューを削除
        menuCookingObj.SetActive( false );
        // Hides this page and closes the whole main menu instead of returning to the parent list.
        gameObject.SetActive( false );

        mainMenuManager.CloseMainMenu();
    }


    /// <summary>
    /// カテゴリの設定を変更する
    /// </summary>
    /// <param name="sign">Sign.</param>
	public void ChangeCategory( int sign )
	{
        // sign steps the tab; the new tab's DishType becomes the list filter and the list is
        // reinitialised.
        categoryChanger.ChangeCategoryDish( sign );
        OnChangeCategory();
    }

    private void OnChangeCategory()
    {
        int tabSelectNum = categoryChanger.TabIcon.CurrentIndex;
        // CurrentIndex indexes DishTypeList, so the tabs and that list must line up.
        DishType dishType = categoryChanger.CategoryList.DishTypeList[ tabSelectNum ];
        playerDishList.FilterDishType = dishType;
        playerDishList.Initialize();
    }

    private void CreateFailedDialog( string msg )
    {
        // ポップアップシートを発行する
        // 座標は本体のオブジェクトに合わせて調整する
        SingletonMonoBehaviour< DialogueManager >.Instance.CreateMsgPopup ( textOnlyPopup , msg , Vector3.zero , WarningDialogueCallback , DialogueManager.Timing.NoWait );
    }


    /// <summary>
    /// ドラゴンに食べ物をあげることが可能かどうか返す
    /// </summary>
    /// <returns></returns>
    private bool IsGiveDishPossible()
    {
        // 選択した料理を取得する
        var dish = playerDishList.GetSelectDish();
        // Checks run in order, and each failure shows its own popup and returns false. They are a
        // sleeping dragon outside the field, then riding, an airborne player or a give already in
        // progress, then SetUpGiveDish refusing.
        Debug.Log( "ランク " + dish.Recipe.rank + " " + dish.GetLocalizedName() + "をドラゴンに与えました" );

        // シーンの条件チェック
        if ( !SceneSequencer.IsInField() 
            && SingletonMonoBehaviour< DragonStatus >.Instance.IsSleep )
        {
            textReference.TextID = "MainMenuCooking_Dialogue04";
            string msg = LocalizedTextRepository.Find( textReference );
            CreateFailedDialog( msg );
            return false;
        }


        // プレイヤーを見つける
        GameObject player = GameObject.FindGameObjectWithTag ( "Player" );
        // An object tagged Player must exist and carry CharacterMovement.
        CharacterMovement cm = player.GetComponent< CharacterMovement >();

        if ( SingletonMonoBehaviour< DragonStatus >.Instance.IsRide
             || !cm.IsGrounded 
             || SingletonMonoBehaviour< GiveDragonDishManager >.Instance.IsGivingDish )
        {
            // 連打判定の処理
            // 騎乗中に連打するとドラゴンのスタイルに戻らないかも
            // 空中にて
            textReference.TextID = "MainMenuCooking_Dialogue06";
            string msg = LocalizedTextRepository.Find( textReference );
            CreateFailedDialog( msg );
            return false;
        }

        // ドラゴンに食べ物をあげる処理
        bool isDecided = SingletonMonoBehaviour< GiveDragonDishManager >.Instance.SetUpGiveDish( dish.Recipe , dish.AddedValue, dish.FoodStuffBonus );
        // A true result leaves the give already set up; the caller then closes the menu, removes
        // the dish and triggers the give.
        if( !isDecided )
        {
            textReference.TextID = "MainMenuCooking_Dialogue05";
            string msg = LocalizedTextRepository.Find( textReference );
            CreateFailedDialog( msg );
            return false;
        }

        return true;
    }
}
}
