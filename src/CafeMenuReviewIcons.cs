/*
 * Shows a horizontal strip of review icons, one per order, with a cursor over the selected one.
 * InitReviews rebuilds the icons and puts the cursor on the first. UpdateCursor moves the cursor
 * to a slot, then scrolls the strip by whole slots so the cursor stays inside the mask.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BRIMELIN
{
    public class CafeMenuReviewIcons : MonoBehaviour
    {
        [SerializeField]
        private Sprite characterIcon;

        [SerializeField]
        private RectTransform cursor;

        [SerializeField]
        private RectTransform parent;

        /// <summary>
        /// Icon i sits at defaultPos + interval * i; with the defaults, icon 3 is at x = -228 + 342
        /// = 114.
        /// </summary>
        [SerializeField]
        private Vector3 defaultPos = new Vector3(-228, 0, 0);

        [SerializeField]
        private Vector3 interval = new Vector3(114, 0, 0);

        [SerializeField]
        private RectTransform iconMask;

        [SerializeField]
        private GameObject iconPrefab;

        private List<Image> iconList;

        public void UpdateCursor(int cursorIndex)
        {
            cursor.localPosition = defaultPos + interval * cursorIndex;
            AdjustIconsPosition();
        }

        public void InitReviews(List<Order> orderList)
        {
            CreateIcons(orderList);
            InitIcons(orderList);
            cursor.localPosition = defaultPos;
        }

        private void CreateIcons(List<Order> orderList)
        {
            // Icons from a previous call are destroyed before the new set is made.
            if (iconList != null)
            {
                for (int i = 0; i < iconList.Count; i++)
                {
                    Destroy(iconList[i].gameObject);
                }
                iconList.Clear();
            }

            iconList = new List<Image>();
            for (int i = 0; i < orderList.Count; i++)
            {
                GameObject element = Instantiate(iconPrefab, Vector3.zero, Quaternion.identity);
                element.transform.SetParent(parent, false);
                element.transform.localPosition = defaultPos + interval * i;
                Image iconImage = element.GetComponent<Image>();
                iconList.Add(iconImage);
            }
            // Moves the cursor after the new icons in sibling order so it draws on top of them.
            cursor.SetAsLastSibling();
        }

        private void InitIcons(List<Order> orderList)
        {
            for (int i = 0; i < orderList.Count; i++)
            {
                // Every icon gets the same sprite.
                iconList[i].sprite = characterIcon;
            }
        }

        private void AdjustIconsPosition()
        {
            // Compares world-space x positions against the mask's horizontal extent, taken as its
            // centre plus or minus half its sizeDelta width.
            Vector3 cursorPos = cursor.position;
            float maskWidth = iconMask.sizeDelta.x;
            Vector3 parentPos = parent.position;
            float maskMinX = iconMask.position.x - maskWidth / 2;
            float maskMaxX = iconMask.position.x + maskWidth / 2;
            if (maskMinX > cursorPos.x)
            {
                float diff = maskMinX - cursorPos.x;
                // Scrolls by whole slots, rounded up. If the cursor is 150 left of the mask and
                // interval.x is 114, ceil(1.32) = 2, so the strip moves right by 228.
                int diffValue = Mathf.CeilToInt(diff / interval.x);
                parent.localPosition += diffValue * interval;
            }
            else if (maskMaxX < cursorPos.x)
            {
                // Mirror case: the strip moves left when the cursor passes the right edge.
                float diff = cursorPos.x - maskMaxX;
                int diffValue = Mathf.CeilToInt(diff / interval.x);
                parent.localPosition -= diffValue * interval;
            }
        }

    }

}
