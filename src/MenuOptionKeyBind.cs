/*
 * Builds and drives the key-binding option list, where each assignable keyboard-and-mouse action
 * in the key bind repository becomes one row with a primary and a secondary bind button.
 * UpdateInput is polled by the owner. It moves the row cursor vertically, switches between the two
 * button columns horizontally, starts a key change on Decide, or resets all bindings to default.
 * The selectPrimary flag is shared by input handling, the pointer-enter callbacks, highlighting
 * and cursor placement, so it decides both which button Decide acts on and where the cursor sits.
 * Each row receives naviFlameUI when it is created, so SeNaviFlameUI has to run before then for
 * the rows to get it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuOptionKeyBind : ItemListVertical<OptionKeyBindListItem>
    {
        List<OptionKeyBindListItem.Model> itemModels;

        [SerializeField]
        LocalizedTextPath keybindTextPath;

        [SerializeField]
        GameObject keyWaitDialogPrefab;

        [SerializeField]
        Sprite highlightSprite;

        /// <summary>
        /// True while the primary bind column is selected and false for the secondary column. It
        /// starts false, so the secondary column is selected until the player switches.
        /// </summary>
        bool selectPrimary;

        NaviFlameUI naviFlameUI;

        static void PlayOneShot(SEPlayer.Key key)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
        }

        public void SeNaviFlameUI(NaviFlameUI naviFlameUI)
        {
            this.naviFlameUI = naviFlameUI;
        }

        /// <summary>
        /// Returns true while a key scan is running or a standard dialogue is open, meaning the
        /// list takes no input this frame. Otherwise it handles at most one action per call, in the
        /// order of the branches below, and returns false.
        /// </summary>
        public bool UpdateInput()
        {
            // Runs before the early returns, so the highlight still follows the current row and
            // column while input is blocked.
            UpdateCursorHighlight();

            if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.Scaning)
            {
                return true;
            }

            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
            {
                return true;
            }

            var iTween = itemParent.gameObject.GetComponent<iTween>();
            var item = menuItems[currentListIndex];
            if (InputHelper.Vertical.PressedInterval())
            {
                if (UpdateListVertical())
                {
                    UpdateCursorHighlight();
                    PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (InputHelper.Horizontal.PressedInterval())
            {
                PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                // Any horizontal press switches the column, whatever its direction, since there
                // are only two columns.
                selectPrimary = !selectPrimary;
                UpdateCursor();
            }
            else if (InputHelper.GetButtonDown(InputAlias.Decide))
            {
                // Decide acts on the button in the selected column of the current row.
                var button = selectPrimary ? menuItems[currentListIndex].KeyBindButtonPrimary : menuItems[currentListIndex].KeyBindButtonSecondary;
                button.StartKeyChange();
            }
            else if (UpdateMouseOverlapCursorIndex(false))
            {
                PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
            }
            else if (InputHelper.GetButtonDown(InputAlias.ResetDefault))
            {
                PlayOneShot(SEPlayer.Key.kDecideMenuContents);

                // The repository is reset first. Each row then refreshes from it, and the
                // navigation bar is refreshed last.
                SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ResetDefault();

                foreach (var item2 in menuItems)
                {
                    item2.OnResetDefault();
                }

                naviFlameUI.RefreshNavi();
            }
            else if (iTween == null && UpdateScrollBarClick())
            {
                UpdateCursorHighlight();
                PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
            }
            return false;
        }

        void Start()
        {
            Initialize();
        }

        void OnEnable()
        {
            // Nothing is reset on an enable before the rows exist. After that, every enable
            // returns the cursor to the first row and redraws both bind images of each row, so
            // they match the current bindings.
            if (menuItems.IsNullOrEmpty()) return;

            SetStartIndex(0, CreateArrayLength);

            for (var i = 0; i < menuItems.Length; i++)
            {
                menuItems[i].KeyBindButtonPrimary.UpdateImage();
                menuItems[i].KeyBindButtonSecondary.UpdateImage();
            }
        }

        /// <summary>
        /// Only actions the repository reports as assignable get a model. CreateArrayLength is set
        /// to the model count, so the number of rows follows the filtered list rather than the full
        /// bind list.
        /// </summary>
        protected override void LoadMenuItem()
        {
            itemModels = new List<OptionKeyBindListItem.Model>();

            var repository = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance;
            var bindList = repository.KeyboardAndMouseBindList;
            foreach (var keyBind in bindList.list)
            {
                if (repository.AssignableAction(keyBind.action))
                {
                    itemModels.Add(CreateKeyBindModel(keyBind.action));
                }
            }

            CreateArrayLength = itemModels.Count;
        }

        protected override void CreateMenuItemObject()
        {
            base.CreateMenuItemObject();
            // The mouse overlap selector is sized for two entries per row, one for each bind
            // button. The secondary button of row i is registered at slot Count + i and maps back
            // to row i. For example, with 10 rows the secondary buttons take slots 10 to 19.
            mouseOverlapMenuCursorSelector.Resize(itemModels.Count * 2);
            for (var i = 0; i < itemModels.Count; i++)
            {
                var model = itemModels[i];
                menuItems[i].Initialize(model, naviFlameUI, keyWaitDialogPrefab);

                var mouseOverlapMenuPrimary = menuItems[i].KeyBindButtonPrimary.GetComponent<MouseOverlapMenu>();
                // Pointer enter is ignored while a key scan runs, when MouseMove returns false, or
                // while a standard dialogue is open. Otherwise it plays the cursor sound and
                // selects the primary column; the secondary callback below selects the secondary
                // column the same way.
                mouseOverlapMenuPrimary.onPointerEnter = delegate
                {
                    if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.Scaning) return;
                    if (!SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.MouseMove()) return;
                    if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0) return;
                    PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                    selectPrimary = true;
                };

                var mouseOverlapMenuSecondary = menuItems[i].KeyBindButtonSecondary.GetComponent<MouseOverlapMenu>();
                mouseOverlapMenuCursorSelector.Set(mouseOverlapMenuSecondary, itemModels.Count + i, i);
                mouseOverlapMenuSecondary.onPointerEnter = delegate
                {
                    if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.Scaning) return;
                    if (!SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.MouseMove()) return;
                    if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0) return;
                    PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                    selectPrimary = false;
                };
            }
        }

        protected override void SetMenuItem()
        {
            UpdateCursorHighlight();
        }

        /// <summary>
        /// Passes selectPrimary to every row so the highlighted row can mark the selected column.
        /// Rows other than the current one receive a null sprite.
        /// </summary>
        void UpdateCursorHighlight()
        {
            for (var i = 0; i < menuItems.Length; i++)
            {
                Sprite flameSprite = i == currentListIndex ? highlightSprite : (null);
                menuItems[i].SetHighlight(flameSprite, selectPrimary);
            }
        }

        protected override void UpdateCursor(int sign = 0)
        {
            base.UpdateCursor(sign);
            UpdateCursorHighlight();

            var localPosition = cursor.localPosition;
            // In the primary column the cursor uses the default x offset. In the secondary column
            // it lines up with the x of that row's secondary button.
            var x = selectPrimary ? DefaultCursorOffset.x : menuItems[currentListIndex].KeyBindButtonSecondary.transform.localPosition.x;
            localPosition.x = x;
            cursor.localPosition = localPosition;
        }

        /// <summary>
        /// After scrolling, the cursor is placed again so it stays on the current row and column.
        /// </summary>
        public override void CalcScroll()
        {
            base.CalcScroll();
            UpdateCursor();
        }

        OptionKeyBindListItem.Model CreateKeyBindModel(string action)
        {
            var model = new OptionKeyBindListItem.Model();
            model.action = action;
            return model;
        }
    }
}
