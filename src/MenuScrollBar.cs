/*
 * Vertical scroll bar drawn between a start arrow and an end arrow. Start turns the arrows into
 * vertical key buttons and builds a "Line" rect over the track with a MouseOverlapMenu to detect
 * presses. CalcBarRect sizes the bar from the visible-to-total ratio and places it for a top
 * index, and PointerClickTopIndex turns the mouse height on the track into a top index while a
 * drag is held. The static MousePushed flag holds the drag state and is shared by every instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIMELIN
{
    public class MenuScrollBar : MonoBehaviour
    {
        [SerializeField] private RectTransform start;
        [SerializeField] private RectTransform end;
        [SerializeField] private RectTransform bar;
        private RectTransform rectTrans;
        private MouseOverlapMenu scrollBar = null;
        private RectTransform rectTransformScrollBar;
        
        /// <summary>
        /// ScrollBar の最小のサイズ
        /// </summary>
        private static readonly float minSizeY = 64f;

        /// <summary>
        /// Static, so one drag state is shared by all scroll bars; it turns on when the track is
        /// pressed and stays on while the left button is held.
        /// </summary>
        public static bool MousePushed = false;

        public MouseOverlapMenu GetMouseOverlap()
        {
            return scrollBar;
        }
        
        public Vector2 MouseOverlapPoint()
        {
            Vector2 pos = new Vector2();
            // Passing a null camera treats the canvas as screen-space overlay; the result is in
            // this object's local space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, Input.mousePosition, null, out pos);

            return pos;
        }

        /// <summary>
        /// Example: track 400, 20 items, 5 visible gives a 100-high bar and 20 per step, so
        /// topIndex 3 puts the bar 60 below the start position.
        /// </summary>
        public void CalcBarRect(int itemListNum, int itemNum, int topIndex)
        {
            var height = GetScrollHeight();
            var per = UpdateItemPerScrollHeight(itemListNum, itemNum, height);

            var barPos = bar.localPosition;
            var start_pos = GetScrollStartPos();
            barPos.y = start_pos - per * topIndex;
            bar.localPosition = barPos;
        }
        
        private void Start()
        {
            if (start != null)
            {
                // The start arrow acts as the positive vertical key and the end arrow as the
                // negative one.
                var inputStart = start.gameObject.AddComponent<InputKeyButton>();
                inputStart.ClickToKeyDownInput = false;
                inputStart.SetInput(true, true, true);
                inputStart.SetAction(InputAlias.UIVerticalPositive);
            }

            if (end != null)
            {
                var inputEnd = end.gameObject.AddComponent<InputKeyButton>();
                inputEnd.ClickToKeyDownInput = false;
                inputEnd.SetInput(true, true, true);
                inputEnd.SetAction(InputAlias.UIVerticalNegative);
            }

            var barDif = bar.sizeDelta;

            // startY is the inner edge of the start arrow and endY that of the end arrow; with
            // start above end, the Line fills the gap and is centred in it.
            var startY = start.localPosition.y - start.sizeDelta.y / 2f;
            var endY = end.localPosition.y + end.sizeDelta.y / 2f;

            var sizeY = Mathf.Abs(endY - startY);

            var go = new GameObject("Line");
            var line = go.AddComponent<RectTransform>();
            line.parent = gameObject.transform;
            line.localPosition = new Vector3(start.localPosition.x, startY - sizeY / 2f, 0f);
            line.localScale = new Vector3(1f, 1f, 1f);
            line.sizeDelta = new Vector2(start.sizeDelta.x, sizeY);
            rectTransformScrollBar = line;

            scrollBar = line.gameObject.AddComponent<MouseOverlapMenu>();
            rectTrans = GetComponent<RectTransform>();
        }

        
        private void Update()
        {
            // 既にScrollBarがクリックされてなければ
            if (!MousePushed)
            {
                // A new press is ignored while a standard dialog is open, but a drag that has
                // already started skips this check.
                if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
                {
                    return;
                }

                MousePushed = scrollBar.PointerPush;
            }

            // ScrollBarがクリックされていたら
            if (MousePushed)
            {
                // The drag lasts only while the left mouse button stays down.
                MousePushed = Input.GetMouseButton(0);
            }
        }

        public int PointerClickTopIndex(int itemListNum, int itemNum)
        {
            if (scrollBar == null)
                return -1;

            // itemNum の方が大きい場合はスクロールの必要なし
            if (itemListNum <= itemNum)
            {
                // -1 means no scroll change; it is also returned when the scroll bar is not set up
                // or not being dragged.
                return -1;
            }

            if (scrollBar.PointerPush && MousePushed)
            {
                var height = GetScrollHeight();
                var per = UpdateItemPerScrollHeight(itemListNum, itemNum, height);

                var point = MouseOverlapPoint();
                var start_pos = GetScrollStartPos();
                // The distance below the top bar position divided by the step gives the index;
                // with 20 per step, 70 below gives 3.5, truncated to 3.
                var index2float = (point.y - start_pos) * -1f / per;

                if (index2float < 0f)
                    index2float = 0f;

                if (index2float >= itemListNum)
                    index2float = itemListNum - 1;

                // The index is capped at itemListNum - itemNum, the last top index that still
                // fills the view; 20 items with 5 visible cap at 15.
                if (itemListNum > itemNum && (itemListNum - itemNum) <= (int)index2float)
                    index2float = itemListNum - itemNum;

                var pos = start_pos - per * index2float;

                return (int)index2float;
            }

            return -1;
        }

        /// <summary>
        /// メニューリストの高さを取得
        /// </summary>
        private float GetScrollHeight()
        {
            float height;
            // The arrows' centre distance minus half of each arrow's height is the free track
            // between their inner edges.
            height = start.localPosition.y - end.localPosition.y;
            height -= (start.sizeDelta.y + end.sizeDelta.y) / 2f;

            return height;
        }

        /// <summary>
        /// スクロールバーの高さからメニューリストの位置を求める
        /// </summary>
        private float GetScrollStartPos()
        {
            // Bar centre at the top position: below the start arrow's centre by half the arrow
            // plus half the bar.
            return start.localPosition.y - (start.sizeDelta.y + bar.sizeDelta.y) / 2f;
        }

        /// <summary>
        /// Resizes the bar as a side effect and returns how far the bar moves per item of scroll.
        /// The bar fraction is visible/total, or 1 when everything fits.
        /// </summary>
        private float UpdateItemPerScrollHeight(int itemListNum, int itemNum, float height)
        {
            // Clamp01はメニューの数が表示数以下だとスクロールバーが非表示になるため上限の設定がいる
            var barDifPer = (itemListNum - itemNum) <= 0 ? 1f : (float)itemNum / (float)itemListNum;
            var barDifHeight = height * barDifPer;
            // スクロールバーの高さが最小より小さくなる時の対応
            if (barDifHeight < minSizeY)
            {
                // The bar is held at 64 and the fraction recomputed, so the step shrinks: track
                // 400, 100 items, 5 visible gives 20 → 64, fraction 0.16, step 400×0.84/95 ≈ 3.54.
                barDifHeight = minSizeY;
                barDifPer = minSizeY / height;
            }

            var barDif = bar.sizeDelta;
            barDif.y = barDifHeight;
            bar.sizeDelta = barDif;

            // Free travel divided by the number of scroll positions; 0 when the counts are equal.
            var per = (itemListNum - itemNum) != 0 ? (height * (1f - barDifPer) / (itemListNum - itemNum)) : 0f;

            return per;
        }

        public static void AppendDebugText(ref System.Text.StringBuilder stringBuilder)
        {
            stringBuilder.AppendFormat("ScrollBar: {0}\n", MousePushed);
        }
    }
}
