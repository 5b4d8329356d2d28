/*
 * Shows a license text loaded from Resources in a scroll view that moves with vertical input or
 * with clicks on the scroll bar. Start sizes the text box and works out scrollRange, the content
 * height beyond the view. Update maps the content offset, from 0 to scrollRange, onto a scroll bar
 * thumb between +250 and -250, and maps thumb clicks back the other way.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuLicense : MonoBehaviour
	{
		[SerializeField] private RectTransform rectText = default;
		[SerializeField]
		private Text text = default;
		[SerializeField] protected MenuScrollBar scrollBar = default;
		[SerializeField] private RectTransform rectContent = default;
		[SerializeField] private RectTransform rectScrollView = default;
		[SerializeField] private RectTransform rectScrollCenter = default;
		[SerializeField] private float scrollSpeed = 50.0f;
		private Vector2 contentPositonSave = Vector2.zero;
		private Vector2 centerPositionSave = new Vector2(0.0f, 250.0f);

		private float scrollRange = default;
		private float scrollCount = default;
		private int count = default;
		private float moveRange = default;

		private int currentIndex;
		private int itemListNum;
		private int itemNum;

		static readonly string licensePath = "BRIMELIN/License";
		/// <summary>
		/// Counts lines as newlines plus one: a string with one newline gives 2, and an empty
		/// string gives 1.
		/// </summary>
		private int CountLines(string s)
		{
			var count = 0;
			foreach (var c in s)
			{
				if (c == '\n')
					count++;
			}
			return count + 1;
		}

		void Start()
		{
			var licenseText = Resources.Load(licensePath) as UnityEngine.TextAsset;

			text.text = licenseText.text;
			// The text is copied into the Text component before the asset is unloaded.
			Resources.UnloadAsset(licenseText);
			licenseText = null;
			
			// Height is the text's preferred height plus one scrollSpeed step of margin, and the
			// width is fixed at 870.
			float textHeight = text.preferredHeight / scrollSpeed * scrollSpeed + scrollSpeed;
			rectText.sizeDelta = new Vector2(870.0f, textHeight);

			// scrollRange is how far the content can move; it is negative when the text is shorter
			// than the view.
			scrollRange = rectText.sizeDelta.y - rectScrollView.sizeDelta.y;
			currentIndex = 0;
		}

		// Update is called once per frame
		void Update()
		{
			InputHelper.Vertical.Update();
			InputHelper.Horizontal.Update();

			// スクロールホイール処理
			if (InputHelper.Vertical.PressedInterval())
			{
				// Positive vertical input scrolls toward the top, clamped at 0; negative input
				// scrolls down, clamped at scrollRange.
				if (InputHelper.Vertical.Current > 0.0f)
				{
					contentPositonSave -= new Vector2(0.0f, scrollSpeed);
					if (contentPositonSave.y < 0.0f)
					{
						contentPositonSave = Vector2.zero;
					}
					rectContent.anchoredPosition = contentPositonSave;

					
				}

				if (InputHelper.Vertical.Current < 0.0f)
				{
					contentPositonSave += new Vector2(0.0f, scrollSpeed);
					if (contentPositonSave.y > scrollRange)
					{
						contentPositonSave = new Vector2(0.0f, scrollRange);
					}
					rectContent.anchoredPosition = contentPositonSave;
				}

				float height;
				// The thumb follows the content: with a scrollRange of 1000 and an offset of 500,
				// height is 250 and the thumb sits at 0, halfway between +250 at the top and -250
				// at the bottom.
				height = rectContent.anchoredPosition.y / scrollRange * 500;
				centerPositionSave = new Vector2(0.0f, 250.0f - height);

				rectScrollCenter.anchoredPosition = centerPositionSave;


			}
			else
			{
				MouseOverlapMenu mouse = scrollBar.GetMouseOverlap();
				// While the scroll bar is pressed, the pointer's y is clamped to ±250 and mapped
				// back to an offset: y 0 gives (250-0)/500 of scrollRange, or 500 for a range of
				// 1000. The saved offset is updated too, so key scrolling continues from there.
				if (mouse.PointerPush)
				{
					var point = scrollBar.MouseOverlapPoint();
					float size = Mathf.Clamp(point.y, -250.0f, 250.0f);
					rectScrollCenter.anchoredPosition = new Vector2(0.0f, size);
					float content = size * -1 + 250.0f;
					rectContent.anchoredPosition = contentPositonSave = new Vector2(0.0f, content / 500.0f * scrollRange);

				}
			}
		}

		private void OnDestroy()
		{
			// Clears the license string from the Text component when this object is destroyed.
			text.text = string.Empty;
		}
	}
}
