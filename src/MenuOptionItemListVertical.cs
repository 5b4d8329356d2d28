/*
 * Vertical option list that marks the row under the cursor with a highlight sprite and moves the
 * cursor sideways depending on whether that row holds a value.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class MenuOptionItemListVertical : ItemListVertical<OptionListItem>
    {
        [SerializeField]
        Sprite highlightSprite;

        protected override void SetMenuItem()
        {
            UpdateCursorHighlight();
        }

        protected override void UpdateCursor(int sign = 0)
        {
            base.UpdateCursor(sign);
            UpdateCursorHighlight();

            var localPosition = cursor.localPosition;
            // Rows with a value keep the default cursor x offset. Rows without one put the cursor
            // at x 0.
            localPosition.x = menuItems[currentListIndex].HasValue ? DefaultCursorOffset.x : 0;
            cursor.localPosition = localPosition;
        }

        void UpdateCursorHighlight()
        {
            // Only the current row gets the highlight sprite. Every other row gets null, so a
            // highlight left from the previous row is cleared.
            for (var i = 0; i < menuItems.Length; i++)
            {
                Sprite flameSprite = i == currentListIndex ? highlightSprite : (null);
                menuItems[i].SetHighlight(flameSprite);
            }
        }

        protected override void LoadMenuItem() { }
    }
}
