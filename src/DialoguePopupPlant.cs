/*
 * Popup listing temporary food items, browsed with vertical and horizontal input or the mouse,
 * that closes on Cancel or Decide. Start turns on the navigation frame and initializes the
 * MenuItemFoodList on the same GameObject. Update accepts input only while this is the last
 * registered Standard dialogue and its animation has finished. HideComplete removes the popup and
 * passes -1 to the element callback.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BRIMELIN
{
	public class DialoguePopupPlant : DialogueBase
	{
		[SerializeField]
        private MenuControllerKey uiKeyInfo;

		DialogueManager dialogueManager;
		GUIAnimationController guiAnimationController;

		bool isDone = false;

		MenuItemFoodList itemFoodList;

		void Start ()
		{
			dialogueManager = DialogueManager.Instance;
			dialogueManager.NaviFlame.gameObject.SetActive( true );
			dialogueManager.NaviFlame.SetNavi( uiKeyInfo );
			guiAnimationController = GetComponent<GUIAnimationController>();
			itemFoodList = GetComponent<MenuItemFoodList>();

			itemFoodList.SetListType( MenuItemFoodList.ListType.Temporary, false );
			itemFoodList.Initialize();

            OpenSE();
        }

		void Update ()
		{
			if ( dialogueManager.GetLastItemInList( DialogueManager.DialogType.Standard ) != this )
				return;
			else if ( !guiAnimationController.IsAnimationFinished() )
				return;
			else if ( isDone )
				return;

			// Decide closes just like Cancel; the callback receives -1 either way, not the list
			// position.
			if ( InputHelper.GetButtonDown( InputAlias.Cancel ) || InputHelper.GetButtonDown( InputAlias.Decide ) )
			{
				guiAnimationController.Hide( true );
                CloseSE();
            }
			else
			{
    			// With an empty list there is nothing to move through, so navigation input is
    			// skipped.
    			if ( itemFoodList.ItemInfoList.Count <= 0 )
    				return;
    			else
    			{
                    // Both axes are updated each frame before PressedInterval is read; vertical
                    // wins when both fire in the same frame.
                    InputHelper.Vertical.Update();
                    InputHelper.Horizontal.Update();

    				if ( InputHelper.Vertical.PressedInterval() )
                    {
                        itemFoodList.UpdateListVertical();
                        SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor );
                    }
                    else if ( InputHelper.Horizontal.PressedInterval() )
                    {
                        itemFoodList.UpdateListHorizontal();
                        SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor );
                    }
    				else
    				{
                        // Mouse hover is checked only when neither axis fired, and the move sound
                        // plays only when this returns true.
                        if ( itemFoodList.UpdateMouseOverlapCursorIndex() )
                        {
                            SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor );
                        }
    				}
    			}
			}
		}

		public override void OnEnterButton( int index )
		{
			dialogueManager.RemoveDialogue( this );
			dialogueElement.OnEnterButton( index );
		}

        public void HideComplete()
        {
            dialogueManager.NaviFlame.gameObject.SetActive( false );
            OnEnterButton( -1 );
            isDone = true;
        }
	}
}
