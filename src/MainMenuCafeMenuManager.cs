/*
 * Runs the cafe menu page of the main menu. Enabling it activates and initialises the cafe menu
 * controller. While no standard dialogue is open, each frame routes cancel, decide, detail, sort
 * and cursor input to that controller. Deciding opens the change view and disables this component
 * until the close callback re-enables it and reinitialises the list.
 */
namespace BRIMELIN {
using UnityEngine;


/// <summary>
/// カフェメニューリストのメインメニュー
/// </summary>
public class MainMenuCafeMenuManager : MonoBehaviour , IMenuElement
{
    public bool IsShowNotification() {
        int questProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;
        // Below this quest progress no notification shows; at or above it, any non-null dish in
        // the cafe menu without enough stock turns it on.
        if ( questProgress < invisibleIconProgress ) {
            return false;
        }

        for ( int i = 0; i < SingletonMonoBehaviour<CafeMenu>.Instance.Length; i++ ) {
            Dish makeDish = SingletonMonoBehaviour<CafeMenu>.Instance[ i ];
            if ( makeDish == null ) {
                continue;
            }

            CookingService.StockLevel stockLevel = CookingService.IsFoodstuffsEnough( makeDish, false );
            if ( stockLevel != CookingService.StockLevel.Enough ) {
                return true;
            }
        }

        return false;
    }

    [SerializeField]
    private MainMenuListManager       mainMenuManager;

    [SerializeField]
    private CafeMenuController cafeMenu;

    [SerializeField]
    private int invisibleIconProgress = 13010;

    private readonly string ParentID = "MainMenu_Title";

    private void OnEnable()
    {
        // キッチンに行かなくても使えるようにする対応
        cafeMenu.gameObject.SetActive( true );
        cafeMenu.InitCafeMenu( ParentID );
    }


    private void Update()
    {
        // メッセージウインドウが出ているときには表示しない
        if ( SingletonMonoBehaviour< DialogueManager >.Instance.GetCurrentDialogueCount( DialogueManager.DialogType.Standard ) != 0 )
        {
            return;
        }

        // While the food detail is open only cancel is handled, and it closes the detail.
        if ( cafeMenu.UseFoodDetail.gameObject.activeInHierarchy )
        {
            if ( InputHelper.GetButtonDown ( InputAlias.Cancel ) )
            {
                cafeMenu.SetUseFoodDetail( false );
            }
        }
        else
        {
            ListUpdate ();
        }
    }


    private void ListUpdate ()
    {
        if ( InputHelper.GetButtonDown ( InputAlias.Cancel ) )
        {
            // 食べ物リストを非表示
            gameObject.SetActive ( false );

            // キッチンに行かなくても使えるようにする対応
            cafeMenu.gameObject.SetActive( false );

            // 親メニューを表示状態にする
            mainMenuManager.SetMainMenuActive( true );

            SingletonMonoBehaviour< SEPlayer >.Instance.PlayOneShot( SEPlayer.Channel.kStandard , SEPlayer.Key.kCancelMenuContents );
        }
        else if ( InputHelper.GetButtonDown ( InputAlias.Decide ) || cafeMenu.MouseClickOnSelectButton() )
        {
            // カフェスタイルを変更する
            this.enabled = false;
            // This component was just disabled, so Update reads no input while the change view is
            // open; OnClosedCallback turns it back on.
            cafeMenu.SetChangeViewVisible( OnClosedCallback );
        }
        else if ( InputHelper.GetButtonDown ( InputAlias.InfoAndRemove ) )
        {
            cafeMenu.SetUseFoodDetail( true );
        }
        else if( InputHelper.GetButtonDown ( InputAlias.Sort ) )
        {
            cafeMenu.SetRemoveDialog();
        }
        else
        {
            //　カーソル更新
            InputHelper.Vertical.Update();
            InputHelper.Horizontal.Update();
            cafeMenu.ListUpdate();
        }
    }

    private void OnClosedCallback()
    {
        this.enabled = true;
        cafeMenu.InitCafeMenu ( ParentID );
    }
}
}
