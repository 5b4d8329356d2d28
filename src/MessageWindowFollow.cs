/*
 * Keeps a message window's RectTransform next to a target on screen. SetTarget stores the target
 * and its HeadTop child, if any, then positions the window with the tail adjusted. Update
 * repositions the window every frame but leaves the tail alone. The position is the target's
 * screen point, clamped so the panel stays at least margin pixels inside the screen; when a name
 * panel is present, its edges are used instead. A null target centres the window in the main
 * camera's view and stops following.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// メッセージウィンドウの位置をキャラクターに合わせる。
    /// </summary>
    public class MessageWindowFollow : MonoBehaviour
    {
        /// <summary>
        /// Tail offset limits, as fractions of half the window width; see AdjustTail.
        /// </summary>
        private static readonly float TailMinRange = -0.6f;
        private static readonly float TailMaxRange = 0.6f;

        /// <summary>
        /// 全体のサイズ。
        /// </summary>
        public RectTransform panel;

        /// <summary>
        /// 名前パネルのサイズ。
        /// </summary>
        public RectTransform namePanel;

        /// <summary>
        /// しっぽのtransform。
        /// </summary>
        public RectTransform tail;

        /// <summary>
        /// 外周からのマージン。
        /// </summary>
        public float margin = 10;

        private RectTransform selfRect;

        private RectTransform nameRect;

        private HeadTop headTop;

        private GameObject target;

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            selfRect = GetComponent<RectTransform>();
            if (namePanel != null)
            {
                nameRect = namePanel.GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
        }

        /// <summary>
        /// 追従する対象をセットする
        /// </summary>
        /// <param name="targetObject"> 追従する対象</param>
        public void SetTarget(GameObject targetObject)
        {
            if (targetObject == null)
            {
                selfRect = GetComponent<RectTransform>();
                var main = Camera.main;
                var position = main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0f));

                target = null;
                headTop = null;
                selfRect.position = position;
                return;
            }
            target = targetObject;
            headTop = targetObject.GetComponentInChildren<HeadTop>();
            Follow(true);
        }

        /// <summary>
        /// 対象の頭につけたオブジェクトの位置に合わせて移動する。
        /// </summary>
        /// <param name="isAdjustTail">しっぽの位置を調整するならtrue。falseならしっぽは調整しない</param>
        private void Follow(bool isAdjustTail)
        {
            if (selfRect == null)
            {
                selfRect = GetComponent<RectTransform>();
            }

            if (target == null)
            {
                return;
            }

            var targetPos = target.transform.position;
            // The HeadTop child's position is preferred; without one, the target's own position is
            // used.
            if (headTop != null)
            {
                targetPos = headTop.transform.position;
            }

            var corners = new Vector3[4];

            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order. Index 0 gives the left and bottom edges; index 2 gives the right edge and the
            // y used for the upper bound.
            selfRect.GetWorldCorners(corners);

            var leftX = corners[0].x;
            var bottomY = corners[2].y;

            // With a name panel, its left edge and corner-2 y replace the window's own values, so
            // the name tag also stays on screen.
            if (nameRect != null)
            {
                var nameCorners = new Vector3[4];
                nameRect.GetWorldCorners(nameCorners);

                leftX = nameCorners[0].x;
                bottomY = nameCorners[2].y;
            }
            // Upper clamp bounds: screen size minus one, minus the pivot's distance to the right
            // edge or the corner-2 y, minus margin.
            var containerMinX = Screen.width - 1 - (corners[2].x - selfRect.position.x) - margin;
            var containerMinY = Screen.height - 1 - (bottomY - selfRect.position.y) - margin;

            var main = Camera.main;
            var position = main.WorldToScreenPoint(targetPos);
            // The lower bound is the pivot's distance from the left or bottom edge plus margin.
            // For example, a 200-wide window with a centred pivot and margin 10 keeps x between
            // 110 and Screen.width minus 111.
            selfRect.position = new Vector3(
                Mathf.Clamp(position.x, selfRect.position.x - leftX + margin, containerMinX),
                Mathf.Clamp(position.y, selfRect.position.y - corners[0].y + margin, containerMinY),
                0
            );

            if (isAdjustTail)
            {
                AdjustTail(position);
            }
        }

        /// <summary>
        /// しっぽの位置をにあわせて移動する
        /// </summary>
        /// <param name="point">合わせるスクリーン座標</param>
        private void AdjustTail(Vector3 point)
        {
            // The tail is first moved to the target's screen x. Its local x is then clamped to 60%
            // of half the window width on either side, so a 400-wide window allows -120 to 120.
            var tailPos = tail.position;
            tailPos.x = point.x;
            tail.position = tailPos;

            var tailLocalPos = tail.localPosition;
            var minRange = selfRect.sizeDelta.x / 2 * TailMinRange;
            var maxRange = selfRect.sizeDelta.x / 2 * TailMaxRange;
            tailLocalPos.x = Mathf.Clamp(tail.localPosition.x, minRange, maxRange);
            tail.localPosition = tailLocalPos;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            // The per-frame follow leaves the tail where SetTarget put it.
            Follow(false);
        }
    }
}
