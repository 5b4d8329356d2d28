/*
 * Drives the stock-type food list inside the food stock menu. Initialize switches the shared
 * MenuItemFoodList to stock mode, resets the category, enables the cursor and caches the result of
 * the progress range check. ListUpdate is then called each frame by the owning menu and turns at
 * most one input per frame into a list action with a sound. Confirming an item opens a one-button
 * dialogue beside the cursor, and its callback throws the item away.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class MenuStockFoodList : MonoBehaviour
    {
        private const string DialogStringID = "MainMenuFood_DialogText";
        private const string SpriteName = "MainMenuSubWindow_1";
        private const float DialogPositionOffsetToRight = 240f;

        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private MenuCategoryChanger categoryChanger;

        [SerializeField]
        private MenuItemFoodList foodList;

        [SerializeField]
        private ProgressRangeHolder progressHolder;

        /// <summary>
        /// Set once in Initialize; while true, Decide and mouse clicks on the select button do
        /// nothing, not even play a sound.
        /// </summary>
        private bool isWithinLimit;

        public void ListUpdate()
        {
            if (gameObject.activeInHierarchy == false)
            {
                return;
            }

            // Checks run in a fixed priority and at most one action happens per frame: confirm,
            // page right, page left, category click, sort, then cursor movement.
            if (InputHelper.GetButtonDown(InputAlias.Decide) == true
                || foodList.MouseClickOnSelectButton() == true)
            {
                if (this.isWithinLimit == false)
                {
                    this.CreateThrowDialog();

                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kDecideMenuContents);
                }
            }
            else if (InputHelper.PageRightDown() == true)
            {
                this.categoryChanger.ChangeCategoryFood(this.foodList, 1);

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (InputHelper.PageLeftDown() == true)
            {
                this.categoryChanger.ChangeCategoryFood(this.foodList, -1);

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (this.categoryChanger.UpdateClickChangeCategoryFood(
                this.foodList) == true)
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (InputHelper.GetButtonDown(InputAlias.Sort) == true)
            {
                this.foodList.SortItems(1);

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else
            {
                // The axis repeat state is only advanced on frames where no higher-priority input
                // fired, and PressedInterval is read right after its Update.
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();

                if (InputHelper.Vertical.PressedInterval() == true)
                {
                    this.foodList.UpdateListVertical();

                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
                else if (InputHelper.Horizontal.PressedInterval() == true)
                {
                    this.foodList.UpdateListHorizontal();

                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
                else if (this.foodList.UpdateMouseOverlapCursorIndex() == true)
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
                else if (this.foodList.UpdateScrollBarClick() == true)
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
        }

        public void Initialize()
        {
            this.foodList.SetListType(MenuItemFoodList.ListType.Stock, false);
            this.categoryChanger.ChangeCategoryFood(this.foodList, 0);
            this.foodList.SetCursorEnable(true);

            // Read only here, so a progress change while the menu is open takes effect the next
            // time Initialize runs.
            this.isWithinLimit =
                MainProgressCheckerMulti.CheckWithin(this.progressHolder);
        }

        private void CreateThrowDialog()
        {
            int currentIndex = this.foodList.CurrentListIndex;
            int itemCount = this.foodList.ItemInfoList.Count;

            // Guards against the cursor sitting past the last item, as on an empty list; then no
            // dialogue is made.
            if (currentIndex < itemCount)
            {
                DialogueElement dialogueElement =
                    new DialogueElement();
                textReference.TextID = DialogStringID;
                string text = LocalizedTextRepository.Find(textReference);
                dialogueElement.AddDialogueButton(text);
                dialogueElement.SpriteName = SpriteName;
                dialogueElement.SetOnEnterCallback(this.ThrowDialogCallback);

                // The dialogue sits to the right of the cursor: for a WidthInterval of 200 the x
                // offset is 200 / 2 + 240 = 340.
                Vector3 offset = new Vector3(
                    foodList.WidthInterval / 2f + DialogPositionOffsetToRight,
                    0f, 0f);
                dialogueElement.DialoguePosition =
                    foodList.CursorAnchoredPos() + offset;

                SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(
                    dialogueElement,
                    DialogueManager.Timing.NoWait,
                    DialogueManager.DialogType.Standard);
            }
        }

        /// <summary>
        /// Only one button is added, so 0 means it was chosen; any other value leaves the item
        /// alone.
        /// </summary>
        private void ThrowDialogCallback(int value)
        {
            if (value == 0)
            {
                this.foodList.ThrowItem();
            }
        }
    }
}
