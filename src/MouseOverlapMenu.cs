/*
 * Tracks whether the mouse cursor is over this object's RectTransform and turns that into
 * one-frame enter, exit, down, up and click flags, plus lasting hover and push states.
 * MouseOverlapMenu sets these flags in Update and clears the one-frame ones in LateUpdate, so
 * readers must query them in between. MouseOverlapMenuCursorSelector holds an array of menus and
 * scans it for the first entered, pressed or clicked one, reporting that menu's cursor index.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Runs this Update ahead of default-order scripts, so their Update calls in the same frame
    /// already see this frame's flags.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class MouseOverlapMenu : MonoBehaviour
    {
        /// <summary>
        /// Assigned by the selector's Add or Set and reported back by its scans; the hit testing
        /// here never reads it.
        /// </summary>
        [SerializeField, ReadOnly]
        private int cursorIndex = 0;

        private bool pointerOverlaped; // マウスが上にあるかどうかのフラグ

        private bool pointerEnter;
        private bool pointerExit;

        private bool pointerClick;

        private bool pointerDown;
        /// <summary>
        /// True from a press inside the rect until release or leaving; its fall from true to false
        /// raises pointerUp.
        /// </summary>
        private bool pointerPush;
        private bool pointerUp;

        /// <summary>
        /// Invoked only through the base OnPointerEnter, so an override that skips base never fires
        /// it.
        /// </summary>
        public Action onPointerEnter;

        public int CursorIndex { get { return cursorIndex; } set { cursorIndex = value; } }

        public bool PointerEnter { get { return pointerEnter; } }
        public bool PointerExit { get { return pointerExit; } }
        public bool PointerOverlaped { get { return pointerOverlaped; } }

        public bool PointerClick { get { return pointerClick; } }

        public bool PointerDown { get { return pointerDown; } }
        public bool PointerPush { get { return pointerPush; } }
        public bool PointerUp { get { return pointerUp; } }

        protected virtual void OnClick()
        {
        }

        protected virtual void OnPointerEnter()
        {
            if (onPointerEnter != null)
            {
                onPointerEnter();
            }
        }

        protected virtual void OnPointerExit()
        {
        }

        /// <summary>
        /// The early returns leave all flags unchanged, but LateUpdate still clears the one-frame
        /// ones, so nothing fires while either holds.
        /// </summary>
        protected virtual void Update()
        {
            if (GamePlatfrom.PS4)
            {
                return;
            }

            if (MenuScrollBar.MousePushed)
            {
                return;
            }

            var rectTransform = GetComponent<RectTransform>();
            var overlap = false;

            // A hidden, locked cursor never overlaps, so hiding it while hovering produces an
            // exit.
            if (MouseCursor.IsHideAndLock())
            {
                overlap = false;
            }
            else
            {
                overlap = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition);
            }

            if (overlap && pointerOverlaped == false)
            {
                pointerEnter = true;
                pointerOverlaped = true;
                OnPointerEnter();
            }

            if (overlap == false && pointerOverlaped == true)
            {
                pointerExit = true;
                OnPointerExit();
            }

            pointerOverlaped = overlap;

            // Push state before this frame's button handling, compared at the end to detect its
            // fall.
            var pushed = pointerPush;
            
            if (Input.GetMouseButtonDown(0) && pointerOverlaped)
            {
                pointerDown = true;
                pointerPush = true;
            }

            // A release counts as a click only if the press began inside and the cursor never
            // left, since leaving clears pointerPush below.
            if (pointerPush && Input.GetMouseButtonUp(0) && pointerOverlaped)
            {
                pointerPush = false;
                pointerClick = true;
                OnClick();
            }

            // Leaving with the button held drops the push, so pointerUp fires while the button is
            // still down and the later release gives no click.
            if (pointerOverlaped == false)
            {
                pointerPush = false;
            }

            // A press and release within one frame gives a click but no up, because pushed was
            // still false.
            if (pushed && pointerPush == false)
            {
                pointerUp = true;
            }
        }

        /// <summary>
        /// pointerOverlaped and pointerPush are kept; only the one-frame flags reset.
        /// </summary>
        void LateUpdate()
        {
            pointerEnter = false;
            pointerClick = false;
            pointerDown = false;

            pointerExit = false;
            pointerUp = false;
        }
    }


    public class MouseOverlapMenuCursorSelector
    {
        MouseOverlapMenu[] cursorSelectors;

        /// <summary>
        /// Array.Resize keeps existing entries up to the new length. Must run before Add or Set,
        /// which index the array directly.
        /// </summary>
        public void Resize(int length)
        {
            if (cursorSelectors == null)
            {
                cursorSelectors = new MouseOverlapMenu[length];
            }
            else
            {
                Array.Resize(ref cursorSelectors, length);
            }
        }

        /// <summary>
        /// A null menu leaves the slot unchanged; an index outside the array throws.
        /// </summary>
        public void Add(MouseOverlapMenu menu, int cursorIndex)
        {
            if (menu == null)
            {
                return;
            }

            cursorSelectors[cursorIndex] = menu;
            menu.CursorIndex = cursorIndex;
        }

        /// <summary>
        /// Lets a slot report a cursor index different from its position, or several slots share
        /// one.
        /// </summary>
        public void Set(MouseOverlapMenu menu, int selectorIndex, int cursorIndex)
        {
            if (menu == null)
            {
                return;
            }

            cursorSelectors[selectorIndex] = menu;
            menu.CursorIndex = cursorIndex;
        }

        /// <summary>
        /// Looks up by array slot, not by CursorIndex; those match only for entries placed with
        /// Add.
        /// </summary>
        public bool PointClick(int cursorIndex)
        {
            if (cursorSelectors == null)
            {
                return false;
            }

            if (cursorIndex < 0 || cursorSelectors.Length <= cursorIndex)
            {
                return false;
            }

            var menu = cursorSelectors[cursorIndex];

            if (menu == null)
            {
                return false;
            }

            return menu.PointerClick;
        }
        /// <summary>
        /// Each menu is checked for PointerDown then PointerEnter, so an earlier menu that was only
        /// entered beats a later pressed one.
        /// </summary>
        public int MouseOverlapMenuCursorIndex()
        {
            for (int i = 0; i < cursorSelectors.Length; ++i)
            {
                var menu = cursorSelectors[i];
                if (menu == null)
                {
                    continue;
                }

                if (menu.PointerDown)
                {
                    return menu.CursorIndex;
                }

                if (menu.PointerEnter)
                {
                    return menu.CursorIndex;
                }
            }

            return -1;
        }

        public MouseOverlapMenu GetMouseOverlapMenu()
        {
            for(int i=0; i< cursorSelectors.Length; ++i)
            {
                var menu = cursorSelectors[i];
                if(menu == null)
                {
                    continue;
                }

                if(menu.PointerEnter)
                {
                    return menu;
                }
            }

            return null;
        }

        /// <summary>
        /// Example: slot 0 entered with CursorIndex 3, slot 2 pressed with CursorIndex 5; the first
        /// scan returns 3, no menu with index 3 is pressed, so the result is -1.
        /// </summary>
        public int MouseDownMenuCursorIndex()
        {
            int index = MouseOverlapMenuCursorIndex();
            if (index < 0)
            {
                return -1;
            }

            for (int i = 0; i < cursorSelectors.Length; ++i)
            {
                var menu = cursorSelectors[i];
                if (menu != null && menu.CursorIndex == index && menu.PointerDown)
                {
                    return index;
                }
            }

            return -1;
        }

        public int GetClickIndex()
        {
            for (int i = 0; i < cursorSelectors.Length; ++i)
            {
                var menu = cursorSelectors[i];
                if (menu == null)
                {
                    continue;
                }

                if (menu.PointerClick)
                {
                    return menu.CursorIndex;
                }
            }

            return -1;
        }
    }
}
