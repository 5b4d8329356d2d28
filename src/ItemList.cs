/*
 * Base for a grid menu of items of type T, laid out horizontalLine columns wide with verticalLine
 * rows visible and scrolling by whole rows. Subclasses supply LoadItemInfo, SetMenuItem and
 * SetInfo, and Reload calls them around shared steps that pool element objects and update the
 * scroll bar, cursor and check mark. Two positions move together: currentListIndex, the item's
 * index in the full list, and currentCursorIndex, its column and row within the visible window.
 * Every move must keep them consistent, because CalculateMenuIndex subtracts one from the other to
 * find the top-left visible item. Scrolling tweens the parent transform with iTween.
 */
namespace BRIMELIN
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public abstract class ItemList<T> : MonoBehaviour
	{
		/// <summary>
		/// Count text format; {0} takes the number.
		/// </summary>
		protected static readonly string SupportTextNum = "×{0}";

		[SerializeField]
		protected LocalizedTextReference textReference = null;

		[SerializeField]
		protected RectTransform parent = null;

		[SerializeField]
		protected GameObject itemElementPrefab = null;

		[SerializeField]
		protected MenuScrollBar scrollbar = null;

		[SerializeField]
		protected RectTransform cursor = null;

		[SerializeField]
		protected RectTransform cursorBackGround = null;

		[SerializeField]
		protected SupportWindowSetter windowSetter = null;

		[SerializeField]
		protected bool isUseCheckMark = false;

		[SerializeField]
		protected Image checkMark = null;

		[SerializeField]
		protected bool isUseLines = false;

		[SerializeField]
		protected Transform lineVerticalParent = null;

		[SerializeField]
		protected Transform lineHorizonParent = null;

		[SerializeField]
		protected GameObject lineHoizonPrefab = null;

		[SerializeField]
		protected GameObject lineVertPrefab = null;

		/// <summary>
		/// Columns per row, and the stride for converting between a list index and its row.
		/// </summary>
		[SerializeField]
		protected int horizontalLine = 8;

		/// <summary>
		/// Visible rows. With the defaults a page holds 8 × 5 = 40 items.
		/// </summary>
		[SerializeField]
		protected int verticalLine = 5;

		[SerializeField]
		protected int widthInterval = 96;

		[SerializeField]
		protected int heightInterval = 96;

		protected List<T> itemInfoList = new List<T>();

		/// <summary>
		/// Index into itemInfoList of the item under the cursor.
		/// </summary>
		protected int currentListIndex;

		/// <summary>
		/// x is the window column and y the window row. Both are floats and are cast or floored
		/// where indices are computed.
		/// </summary>
		protected Vector2 currentCursorIndex = Vector2.zero;

		protected int checkMarkIndex;

		/// <summary>
		/// Pooled element objects. This class only adds to the pool and deactivates the surplus
		/// when the list shrinks.
		/// </summary>
		protected List<ItemListElement> itemListElement = new List<ItemListElement>();

		protected Vector3 defaultCursorPos = Vector3.zero;

		protected Vector3 defaultParentPos = Vector3.zero;

		/// <summary>
		/// One horizontal separator per row. A row index below this count is treated as already
		/// drawn.
		/// </summary>
		protected List<GameObject> lineList = new List<GameObject>();

		protected bool isSelectItem;

		protected bool isInitialized;

		/// <summary>
		/// Last index reported by the hover selector, kept so a pointer resting on one element
		/// moves the cursor only once. It starts at -1.
		/// </summary>
		[SerializeField]
		private int mouseOverlapMenuCursorIndex = -1;

		private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

		public List<T> ItemInfoList
		{
			get
			{
				return this.itemInfoList;
			}
		}

		public int CurrentListIndex
		{
			get
			{
				return this.currentListIndex;
			}
		}

		public float WidthInterval
		{
			get
			{
				return this.widthInterval;
			}
		}

		public float HeightInterval
		{
			get
			{
				return this.heightInterval;
			}
		}

		public Image CheckMark
		{
			get
			{
				return this.checkMark;
			}
		}

		/// <summary>
		/// Items are loaded before elements are made for their count, and elements are filled
		/// before CheckEmptyLines reads the last one's position. The cursor is placed after
		/// CheckEmptyLines, which may change its row.
		/// </summary>
		public void Reload()
		{
			this.LoadItemInfo();
			this.CreateMenuItemObject();
			this.SetMenuItem();
			this.CheckEmptyLines();
			this.UpdateSrollBar();
			this.UpdateCursor();
			this.UpdateCheckMark();
			this.SetInfo();
		}

		/// <summary>
		/// InitParams resets the indices before Reload, so each Initialize starts with the cursor
		/// on item 0 and no check mark selected.
		/// </summary>
		public void Initialize()
		{
			this.InitParams();

			if (this.windowSetter)
			{
				this.windowSetter.gameObject.SetActive(true);
			}

			this.Reload();

			if (this.checkMark)
			{
				// 選択枠をパネルより前
				this.checkMark.rectTransform.transform.SetAsLastSibling();

				this.checkMark.enabled = false;
			}

			// The cursor is drawn above its siblings and the cursor background below all of them.
			this.cursor.transform.SetAsLastSibling();
			this.cursorBackGround.transform.SetAsFirstSibling();
		}

		public void SetCursorEnable(bool isEnable)
		{
			this.cursor.gameObject.SetActive(isEnable);

			this.cursorBackGround.gameObject.SetActive(isEnable);
		}

		// カーソルの座標を得る
		public Vector3 CursorAnchoredPos()
		{
			Vector3 pos = this.cursor.anchoredPosition3D;

			for (Transform parent = this.cursor.parent; parent; parent = parent.parent)
			{
				if (parent.parent != null)
				{
					GameObject parentObject = parent.gameObject;

					RectTransform chec = parentObject.GetComponent<RectTransform>();
					if (chec == null)
					{
						break;
					}

					pos += chec.anchoredPosition3D;
				}
			}

			return pos;
		}

		public void SetCheckMark(int itemIndex, bool isSelect = true)
		{
			if (this.isUseCheckMark == false || this.checkMark == null)
			{
				return;
			}

			// An index past the item count is ignored. Passing false for isSelect hides the mark.
			if (itemIndex >= this.ItemInfoList.Count)
			{
				return;
			}

			this.isSelectItem = isSelect;
			this.checkMarkIndex = itemIndex;

			this.UpdateCheckMark();
		}

		/// <summary>
		/// Positive input moves up: diff -1 steps the list index back one full row and the window
		/// row up one. UpdateIndex then repairs a row that has left the window. For example, with 8
		/// columns, index 11 at row 1 moving down becomes 19 at row 2.
		/// </summary>
		public void UpdateListVertical()
		{
			float horizontal = InputHelper.Vertical.Current;
			int diff = horizontal >= 0 ? -1 : 1;
			this.currentListIndex += diff * this.horizontalLine;
			this.currentCursorIndex.y += diff;
			this.UpdateIndex();

			this.UpdateSrollBar();
			this.ScrollMenu();
			this.UpdateCursor();

			this.SetInfo();
		}

		public void UpdateListHorizontal()
		{
			float horizontal = InputHelper.Horizontal.Current;
			int diff = horizontal >= 0 ? 1 : -1;
			this.currentCursorIndex.x += diff;
			// Adding horizontalLine before % keeps the column non-negative. With 8 columns, column
			// 0 moving left gives (-1 + 8) % 8 = 7.
			this.currentCursorIndex.x = (this.currentCursorIndex.x + this.horizontalLine) % this.horizontalLine;

			// The list index wraps within its own row the same way, so horizontal moves never
			// change rows or scroll.
			int current = this.currentListIndex % this.horizontalLine;
			int line = this.currentListIndex / this.horizontalLine;
			current += diff;
			current = (current + this.horizontalLine) % this.horizontalLine;
			this.currentListIndex = line * this.horizontalLine + current;

			this.UpdateCursor();

			this.SetInfo();
		}

		/// <summary>
		/// 段に左上要素のインデックスを求める
		/// </summary>
		protected int CalculateMenuIndex()
		{
			// When all items fit on one page there is no scrolling, so the top-left item is 0.
			int maxListNum = this.horizontalLine * this.verticalLine;

			if (this.itemInfoList.Count < maxListNum)
			{
				return 0;
			}

			// Otherwise the cursor's offset inside the window is subtracted. With 8 columns, index
			// 27 at column 3, row 2 gives 27 - 19 = 8, the start of the second row.
			int cursorNum = (int)this.currentCursorIndex.x + ((int)this.currentCursorIndex.y) * this.horizontalLine;

			return this.currentListIndex - cursorNum;
		}

		private void UpdateCheckMark()
		{
			if (this.isUseCheckMark == false || this.checkMark == null)
			{
				return;
			}

			if (this.isSelectItem == false)
			{
				this.checkMark.enabled = false;
				return;
			}

			this.checkMark.enabled = true;
			this.checkMark.transform.SetAsLastSibling();

			Vector3 pos = Vector3.zero;
			// Placed from the check mark's list index: with 8 columns, index 10 lands at column 2,
			// row 1.
			pos.x += (this.checkMarkIndex % this.horizontalLine) * this.widthInterval;
			pos.y += -(this.checkMarkIndex / this.horizontalLine) * this.heightInterval;

			this.checkMark.rectTransform.localPosition = pos;
		}

		private void InitParams()
		{
			// Lines and the default cursor and parent positions are captured once. Later calls
			// only stop a running scroll tween and snap back, so defaultParentPos stays the
			// unscrolled origin.
			if (this.isInitialized == false)
			{
				this.CreateVerticalLines();

				for (int i = 0; i < this.verticalLine; ++i)
				{
					this.CreateHorizontalLines(i);
				}

				this.defaultCursorPos = this.cursor.localPosition;
				this.defaultParentPos = this.parent.localPosition;

				this.isInitialized = true;
			}

			iTween.Stop(this.parent.gameObject);

			this.parent.localPosition = this.defaultParentPos;

			this.currentCursorIndex = Vector2.zero;
			this.checkMarkIndex = 0;
			this.currentListIndex = 0;
			this.isSelectItem = false;
		}

		// リストのカーソル位置を更新
		private void UpdateCursor()
		{
			// Derived only from the window column and row, not from the list index. Rows go
			// downward, which is why y is negated.
			Vector3 pos = this.defaultCursorPos;
			pos.x += this.currentCursorIndex.x * this.widthInterval;
			pos.y += -(this.currentCursorIndex.y * this.heightInterval);

			this.cursor.localPosition = pos;
			this.cursorBackGround.localPosition = this.cursor.localPosition;
		}

		private void UpdateIndex()
		{
			// Runs after a vertical move and does nothing while the row is still inside the
			// window.
			if (this.currentCursorIndex.y >= 0 && this.currentCursorIndex.y < this.verticalLine)
			{
				return;
			}

			int maxListNum = this.horizontalLine * this.verticalLine;

			// A list that fits on one page wraps both the index and the row around the page.
			if (maxListNum >= this.itemInfoList.Count)
			{
				this.currentListIndex = (this.currentListIndex + maxListNum) % maxListNum;
				this.currentCursorIndex.y = (this.currentCursorIndex.y + this.verticalLine) % this.verticalLine;
			}
			else
			{
				int itemCount = this.itemInfoList.Count;
				// The row count is rounded up. With 8 columns and 45 items, lastLine is 6 and
				// maxNum 48, so -5 wraps to 43 and 50 wraps to 2.
				int lastLine = itemCount / this.horizontalLine;
				lastLine = itemCount % this.horizontalLine != 0 ? lastLine + 1 : lastLine;
				int maxNum = lastLine * this.horizontalLine;
				if (this.currentListIndex < 0 || this.currentListIndex >= maxNum)
				{
					this.currentListIndex = (this.currentListIndex + maxNum) % maxNum;
					this.currentCursorIndex.y = (this.currentCursorIndex.y + this.verticalLine) % this.verticalLine;
				}
				else
				{
					float diff = this.currentCursorIndex.y;
					// The index is still inside the list but outside the window, so the row stays
					// at the edge it crossed and ScrollMenu scrolls the content.
					this.currentCursorIndex.y = diff < 0 ? 0 : this.verticalLine - 1;
				}
			}
		}

		private void CreateMenuItemObject()
		{
			if (this.mouseOverlapMenuCursorSelector == null)
			{
				this.mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			}

			int itemCount = this.itemInfoList.Count;
			int width = this.horizontalLine;

			// Only elements beyond the pool size are instantiated. Element i goes to column i %
			// horizontalLine and row i / horizontalLine, offset from the prefab's own position,
			// and a horizontal line is added when a new row starts.
			if (itemCount > this.itemListElement.Count)
			{
				for (int i = this.itemListElement.Count; i < itemCount; ++i)
				{
					GameObject newItem = Instantiate(this.itemElementPrefab, this.parent, false);
					Vector3 pos = newItem.transform.localPosition;
					pos.x += (i % width) * this.widthInterval;
					pos.y -= (i / width) * this.heightInterval;
					newItem.transform.localPosition = pos;

					ItemListElement component = newItem.GetComponent<ItemListElement>();
					this.itemListElement.Add(component);

					if (i % width == 0)
					{
						int index = i / width;
						this.CreateHorizontalLines(index);
					}
				}
			}

			// The selector is resized to the whole pool. Each pooled element is then matched to
			// whether its index holds an item and is registered again.
			this.mouseOverlapMenuCursorSelector.Resize(this.itemListElement.Count);

			for (int i = 0; i < this.itemListElement.Count; i++)
			{
				bool isElementActive = i < itemCount;

				GameObject itemObject = this.itemListElement[i].gameObject;

				if (itemObject.activeInHierarchy != isElementActive)
				{
					itemObject.SetActive(isElementActive);
				}

				MouseOverlapMenu mouseOverlap = this.itemListElement[i].gameObject.GetComponentInChildren<MouseOverlapMenu>();
				this.mouseOverlapMenuCursorSelector.Add(mouseOverlap, i);
			}
		}

		// リストの表示位置を更新
		private void ScrollMenu()
		{
			// The content moves up one heightInterval for each row hidden above the window. The
			// tween lasts one vertical repeat interval, and ignoretimescale follows
			// PauseManager.IsPaused.
			int menuIndex = this.CalculateMenuIndex();
			int compensateValue = menuIndex / this.horizontalLine;
			Vector3 pos = this.defaultParentPos;
			pos.y += compensateValue * this.heightInterval;
			float time = InputHelper.Vertical.Interval;
			iTween.MoveTo(this.parent.gameObject, iTween.Hash("position", pos, "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "time", time, "ignoretimescale", PauseManager.IsPaused));
		}

		// スクロールバーの表示を更新
		private void UpdateSrollBar()
		{
			int menuIndex = this.CalculateMenuIndex();
			// Rows are rounded up, so 45 items in 8 columns make 6. The bar receives the total
			// rows, the visible rows and the first visible row.
			int totalLine = Mathf.CeilToInt(this.itemInfoList.Count / (float)this.horizontalLine);
			this.scrollbar.CalcBarRect(totalLine, this.verticalLine, menuIndex / this.horizontalLine);
		}

		public bool UpdateScrollBarClick()
		{
			int totalLine = Mathf.CeilToInt(this.itemInfoList.Count / (float)this.horizontalLine);
			// A negative line means the bar reported no click.
			int line = this.scrollbar.PointerClickTopIndex(totalLine, this.verticalLine);

			if (line < 0)
			{
				return false;
			}

			int topIndex = Mathf.FloorToInt(line * this.horizontalLine);
			int nextIndex = topIndex + Mathf.FloorToInt(this.currentCursorIndex.y * this.horizontalLine + this.currentCursorIndex.x);
			if (nextIndex == this.currentListIndex)
			{
				return false;
			}

			this.currentListIndex = nextIndex;

			this.UpdateSrollBar();
			this.ScrollMenu();
			this.UpdateCursor();

			this.SetInfo();

			return true;
		}

		private void CheckEmptyLines()
		{
			// Applies only to lists that fill at least one page and end on a full row.
			int maxLineNum = this.verticalLine * this.horizontalLine;
			int itemCount = this.itemInfoList.Count;

			if (itemCount < maxLineNum)
			{
				return;
			}

			if (itemCount % this.horizontalLine != 0)
			{
				return;
			}

			Vector3 lastLocalPos = this.itemListElement[itemCount - 1].gameObject.transform.localPosition;
			// This is the last element's y after the parent's scroll offset. If it sits above the
			// bottom visible row, the cursor row moves down one, or stays at the bottom while the
			// list index steps back a row, so the window top moves up one row before ScrollMenu.
			float totalDiff = lastLocalPos.y + this.parent.localPosition.y - this.defaultParentPos.y;

			if (totalDiff <= -(this.verticalLine - 1) * this.heightInterval)
			{
				return;
			}

			float newCursorY = this.currentCursorIndex.y;
			newCursorY++;
			if (newCursorY >= this.verticalLine)
			{
				newCursorY = this.verticalLine - 1;
				this.currentListIndex -= this.horizontalLine;
			}

			this.currentCursorIndex.y = newCursorY;

			this.ScrollMenu();
		}

		private void CreateHorizontalLines(int lineIndex)
		{
			if (this.isUseLines == false)
			{
				return;
			}

			if (lineIndex < this.lineList.Count)
			{
				return;
			}

			int halfWidth = this.widthInterval / 2;
			int halfHeight = this.heightInterval / 2;
			// Centred across all columns, measured from the first cell: 8 columns of 96 give 384 -
			// 48 = 336. The y value puts the line midway between row lineIndex and the next.
			int posX = (this.widthInterval * this.horizontalLine) / 2 - halfWidth;

			GameObject instanceLine = Instantiate(this.lineHoizonPrefab, this.lineHorizonParent, false);
			Vector3 pos = instanceLine.transform.localPosition;
			pos.x = posX;
			pos.y = -(lineIndex * this.heightInterval + halfHeight);
			instanceLine.transform.localPosition = pos;

			this.lineList.Add(instanceLine);
		}

		private void CreateVerticalLines()
		{
			if (this.isUseLines == false)
			{
				return;
			}

			// Draws horizontalLine - 1 lines between columns, at x = 48, 144 and so on with the
			// defaults. posY, -240 + 48 = -192, centres them on the visible rows.
			int halfHeight = this.heightInterval / 2;
			int halfWidth = this.widthInterval / 2;
			int posY = -((this.heightInterval * this.verticalLine) / 2) + halfHeight;

			for (int i = 0; i < this.horizontalLine - 1; ++i)
			{
				GameObject instanceLine = Instantiate(this.lineVertPrefab, this.lineVerticalParent, false);
				Vector3 pos = instanceLine.transform.localPosition;
				pos.x = halfWidth + (this.widthInterval * i);
				pos.y = posY;
				instanceLine.transform.localPosition = pos;
			}
		}

		public bool UpdateMouseOverlapCursorIndex()
		{
			// An iTween component on the parent means a scroll is running, and hover is ignored
			// until it ends.
			iTween ht = this.parent.gameObject.gameObject.GetComponent<iTween>();
			if (ht != null)
			{
				return false;
			}

			int beforCurrentListIndex = this.currentListIndex;
			int overlapMenuCursorIndex = this.mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			float overlapMenuFromIndex = this.currentListIndex - (this.currentCursorIndex.x + this.currentCursorIndex.y * this.horizontalLine);
			float overlapMenumToIndex = overlapMenuFromIndex + this.horizontalLine * this.verticalLine;

			// The hovered index must lie in the visible window [from, from + page) and differ from
			// the last report. With from 16 and 8 columns, a hover on 27 gives column 3, row 1.
			if (overlapMenuCursorIndex >= 0 &&
				this.mouseOverlapMenuCursorIndex != overlapMenuCursorIndex &&
				overlapMenuFromIndex <= overlapMenuCursorIndex &&
				overlapMenuCursorIndex < overlapMenumToIndex)
			{
				this.currentListIndex = overlapMenuCursorIndex;
				this.currentCursorIndex.x = Mathf.Floor((overlapMenuCursorIndex - overlapMenuFromIndex) % this.horizontalLine);
				this.currentCursorIndex.y = Mathf.Floor((overlapMenuCursorIndex - overlapMenuFromIndex) / this.horizontalLine);

				this.UpdateCursor();
				this.SetInfo();
			}

			this.mouseOverlapMenuCursorIndex = overlapMenuCursorIndex;

			// True only when the list index changed.
			return beforCurrentListIndex != this.currentListIndex;
		}

		public bool MouseClickOnSelectButton()
		{
			return this.mouseOverlapMenuCursorSelector.PointClick(this.currentListIndex);
		}

		/// <summary>
		/// Called by Reload in this order: LoadItemInfo, SetMenuItem, then later SetInfo. SetInfo
		/// also runs after every cursor move.
		/// </summary>
		protected abstract void LoadItemInfo();

		protected abstract void SetMenuItem();

		public abstract void SetInfo();
	}
}
