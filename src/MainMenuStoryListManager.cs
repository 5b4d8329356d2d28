/*
 * Shows the story list page of the main menu. Opening it sets the shared canvas titles, icon and
 * control hints and rebuilds the list. In Update, Cancel closes back to the main menu, Decide is
 * swallowed here, Sort re-sorts the list, and any other frame hands input to the list itself.
 */
using System;
using UnityEngine;
using BRIMELIN;

namespace BRIMELIN
{
	public class MainMenuStoryListManager : MonoBehaviour
	{
		// コモンキャンバス
		[SerializeField]
		private MenuCommonCanvasSetter commonCanvas = null;

		// メニュー画像
		[SerializeField]
		private Sprite menuIcon = null;

		// メインメニュー
		[SerializeField]
		private MainMenuListManager mainMenuManager = null;

		// ストーリーのリスト
		[SerializeField]
		private MenuStoryListController storyList = null;

		private void OnEnable()
		{
			SetCommonCanvas();

			// リストを更新
			storyList.gameObject.SetActive(true);
			storyList.InitStoryList(false);
		}

		private void Update()
		{
			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				Close();
			}
			else if (InputHelper.GetButtonDown(InputAlias.Decide)) { }
			else if (InputHelper.GetButtonDown(InputAlias.Sort))
			{
				// Sorting passes SortType.None rather than a cycled type.
				storyList.Sort(MenuSortText.SortType.None);
			}
			else
			{
				storyList.ListUpdate();
			}
		}

		private void SetCommonCanvas()
		{
			// Without a canvas, the titles, icon and hints are left as they were.
			if (commonCanvas == null)
			{
				return;
			}
			commonCanvas.InputUIChanger.SetControllerUIs("MenuStory");

			commonCanvas.MainTitle.gameObject.SetActive(true);
			commonCanvas.MainTitle.SetTextID("MainMenuStory_Title");
			commonCanvas.SubTitle.gameObject.SetActive(true);
			commonCanvas.SubTitle.SetTextID("MainMenuStory_Parent");
			commonCanvas.MenuIcon.enabled = true;
			commonCanvas.MenuIcon.sprite = menuIcon;
			commonCanvas.MenuIcon.SetNativeSize();
		}

		private void Close()
		{
			mainMenuManager.SetMainMenuActive(true);
			storyList.gameObject.SetActive(false);
			// The list is hidden and disposed before this object is deactivated.
			storyList.Dispose();
			gameObject.SetActive(false);
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
		}
	}
}
