/*
 * Shows one MenuHelpData page at a time: the title, up to images.Length sprites centered in a row,
 * the page text, a page/total counter and left and right arrows. SetInfo starts at page 0, and
 * MovePage steps by sign only when the target page exists. Both go through UpdateInfo to redraw.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuHelpFlame : MonoBehaviour
	{
		[SerializeField] private Text titleText = default;

		[SerializeField] private Image[] images = default;

		[SerializeField] private Text context = default;

		[SerializeField] private float imageInterval = 128.0f;

		[SerializeField] private Text countText = default;

		[SerializeField] private GameObject cursorR = default;

		[SerializeField] private GameObject cursorL = default;

		private int currentPage = 0;

		private MenuHelpData helpData;

		static readonly string CountFormat = "{0}/{1}";

		public void SetInfo(MenuHelpData data)
		{
			currentPage = 0;
			helpData = data;

			titleText.text = helpData.Title;

			UpdateInfo();
		}

		public void Dispose()
		{
			if (helpData != null)
			{
				helpData.Dispose();
			}

			for (int i = 0; i < images.Length; i++)
			{
				images[i].sprite = null;
			}

			// After the page list is cleared and sprite references are dropped, Unity is asked to
			// unload assets that nothing references any more.
			Resources.UnloadUnusedAssets();
		}




		public bool MovePage(int sign)
		{
			if (!IsMovePageEnable(sign)) { return false; }

			currentPage += sign;
			UpdateInfo();

			return true;
		}




		void Awake()
		{
			// For the zh-tw locale, the title gets a fixed font size of 28 and both texts stop
			// resizing for best fit.
			if(LocaleRepository.Language == "zh-tw")
			{
				titleText.fontSize = 28;
				titleText.resizeTextForBestFit = false;
				context.resizeTextForBestFit = false;
			}
		}




		private bool IsMovePageEnable(int sign)
		{
			if (helpData == null) { return false; }

			int count = helpData.PageList.Count;

			int index = currentPage + sign;

			// A move is allowed only if the target index lies within 0 to Count-1; with three
			// pages, moving +1 from page 2 is refused.
			return (0 <= index && count > index);
		}

		private void UpdateInfo()
		{
			if (helpData == null) { return; }

			var tmpHelpInfo = helpData.PageList[currentPage];

			int count = tmpHelpInfo.spriteList.Count;
			// Sprites beyond the number of Image slots are not shown.
			count = (count <= images.Length) ? count : images.Length;

			int i;
			for (i = 0; i < count; i++)
			{
				images[i].sprite = tmpHelpInfo.spriteList[i];
			}

			SetImages(count);

			context.text = tmpHelpInfo.content;

			int maxPage = helpData.PageList.Count;
			// The counter is 1-based, for example 2/5 on the second of five pages.
			countText.text = string.Format(CountFormat, currentPage + 1, maxPage);

			// Each arrow hides at its end of the list; with a single page, both are hidden.
			cursorL.SetActive(currentPage != 0);
			cursorR.SetActive(currentPage != maxPage - 1);
		}

		private void SetImages(int count)
		{
			int i;
			for (i = 0; i < images.Length; i++)
			{
				images[i].gameObject.SetActive(i < count);
			}

			// Centers the row on x 0: three images at an interval of 128 start at -128, giving
			// -128, 0 and 128, while a single image sits at 0.
			float start = -(imageInterval / 2.0f) * (count - 1);

			for (int n = 0; n < count; n++)
			{
				float x = start + (n * imageInterval);
				var pos = images[n].rectTransform.localPosition;
				pos.x = x;

				images[n].rectTransform.localPosition = pos;
			}
		}
	}
}
