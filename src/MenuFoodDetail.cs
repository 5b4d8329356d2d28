/*
 * Runs the ingredient-slot panel of the recipe screen. SetEnable opens it, and from then on Update
 * routes input each frame either to slot navigation (NormalUpdate) or to the cook button
 * (CookButtonUpdate), depending on isSelectCookButton. Confirming a slot disables this component
 * and hands input to foodListManager, and ChangeSelectedFood is the way a chosen food is written
 * back into the recipe. currentCursorIndex is used both in contentsFood.Foods and in the recipe's
 * RequiredFoods, so the two arrays are expected to line up index for index.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuFoodDetail : MonoBehaviour
    {
        /// <summary>
        /// Builds the count label; a count of 3 becomes "×3".
        /// </summary>
        private static readonly string SupportTextNum = "×{0}";

        [SerializeField] private LocalizedTextReference textReference = default;
        [SerializeField] private GameObject moveObjParent = default;
        [SerializeField] private RecipeListManager recipeListManager = default;
        [SerializeField] private FoodListManager foodListManager = default;
        [SerializeField] private MenuCursorController cursorController = default;
        [SerializeField] private ControllerUIChanger uiChanger = default;
        [SerializeField] private MenuRecipeContentsFood contentsFood = default;
        [SerializeField] private SupportWindowSetter itemWindow = default;
        [SerializeField] private ColorButton cookButton = default;
        [SerializeField] private MenuRecipeDetail recipeDetail = default;
        /// <summary>
        /// These are the local positions that MoveParent slides moveObjParent to when the panel
        /// closes (defaultPos) or opens (movePos).
        /// </summary>
        [SerializeField] private Vector3 defaultPos = Vector3.zero;
        [SerializeField] private Vector3 movePos = new Vector3(-690.0f, 0f, 0f);
        [SerializeField] private Vector3 defaulCursorSize = new Vector3(128, 128, 0);
        [SerializeField] private Vector3 cursorCookButtonSize = new Vector3(444, 95, 0);

        /// <summary>
        /// Index of the selected slot. It is used both in contentsFood.Foods and in
        /// recipe.RequiredFoods.
        /// </summary>
        private int currentCursorIndex;
        private bool isSelectCookButton;
        public int CurrentCursorIndex => currentCursorIndex;

        /// <summary>
        /// These mouse helpers are assigned in SetEnable, which has to run before Update reads
        /// them.
        /// </summary>
        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

        private MouseOverlapMenu mouseOverlapCookButton;

        private MouseOverlapMenu itemFrameMouseOverlap;

        public void SetEnable(bool isMove, bool isInit)
        {
            if (mouseOverlapMenuCursorSelector == null)
            {
                mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
            }

            // The selector is resized first and then filled per index, so selector index i always
            // refers to Foods[i], matching currentCursorIndex.
            mouseOverlapMenuCursorSelector.Resize(contentsFood.Foods.Length);

            for (int i = 0; i < contentsFood.Foods.Length; i++)
            {
                mouseOverlapMenuCursorSelector.Add(contentsFood.Foods[i].gameObject.GetComponentInChildren<MouseOverlapMenu>(), i);
            }

            mouseOverlapCookButton = cookButton.GetComponentInChildren<MouseOverlapMenu>();

            // Relies on this child path existing under foodListManager. If the frame has no
            // MouseOverlapMenu, one is added so that later PointerDown reads have a component to
            // query.
            var fetFrame = foodListManager.transform.Find("PlayerFoodList/ListMenuSquareForCafe/ItemFlame");

            this.itemFrameMouseOverlap = fetFrame.GetComponent<MouseOverlapMenu>();
            if (itemFrameMouseOverlap == null)
            {
                this.itemFrameMouseOverlap = fetFrame.gameObject.AddComponent<MouseOverlapMenu>();
            }

            isSelectCookButton = false;
            enabled = true;
            cookButton.gameObject.SetActive(true);

            // The list is shown but disabled with its cursor hidden, so it is visible without
            // taking input until SetItemListOperable enables it.
            foodListManager.enabled = false;
            foodListManager.gameObject.SetActive(true);
            foodListManager.CursorEnable(false);

            // Must run before SetSelectedItemInfo, because with isInit it resets
            // currentCursorIndex to 0, and the info window reads that index.
            CursorEnable(true, isInit);
            cursorController.ResumeAnimation();

            itemWindow.gameObject.SetActive(true);
            SetSelectedItemInfo();

            if (isInit)
            {
                foodListManager.InitFoodList();
            }

            if (isMove)
            {
                MoveParent(true);
            }

            // A recipe that is fully filled and flagged as cooking opens with the cursor on the
            // cook button. The button is placed by world position, whereas slots use
            // localPosition.
            if (IsSetCookButton())
            {
                isSelectCookButton = true;
                Vector3 position = cookButton.RectTransform.position;
                cursorController.SetPos(position, false);
                cursorController.SetSize(cursorCookButtonSize);
            }
            else if (!isInit)
            {
                // When re-entering without init, the do-while in UpdateCursor always steps at
                // least once, so the cursor moves to the next unlocked slot. If only one slot is
                // unlocked, it wraps back to the same slot.
                MoveSlot(1);
            }
        }

        public void SetRecipeInfo(RecipeItemInfo info)
        {
            contentsFood.SetRecipeInfo(info);
            SetSelectedItemInfo();
            bool isCook = recipeListManager.IsCookEnable();
            cookButton.Select(isCook);
        }

        /// <summary>
        /// Returns false and changes nothing when the slot's category rejects the food; Secret
        /// slots skip that check. On success the food and its count go into the slot matched by its
        /// replacement key, and both the panel and recipeDetail are refreshed.
        /// </summary>
        public bool ChangeSelectedFood(ItemDataFoodstuff foodData)
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            FoodStruct selectedFood = contentsFood.Foods[currentCursorIndex];

            RequiredFoodInfo requiredFoodInfo = recipe.GetRequiredFoodInfo(selectedFood.Replacement);

            if (requiredFoodInfo.Replacement != RecipeItemInfo.FoodReplacement.Secret)
            {
                FoodstuffSlot foodstuffSlot = requiredFoodInfo.Slot;
                var foodstuff = foodData.ProducedFoodstuff.Foodstuff;

                bool canFilterd = SlotFoodTypeChecker.IsMatchCategory(foodstuffSlot, foodstuff);
                if (!canFilterd)
                {
                    return false;
                }
            }

            recipe.SetFoodToSlot(foodData.ProducedFoodstuff, foodData.Count, selectedFood.Replacement);
            SetRecipeInfo(recipe);
            recipeDetail.UpdateRecipeInfo(recipe);

            return true;
        }

        public void OnCookCancel()
        {
            cursorController.ResumeAnimation();
        }

        /// <summary>
        /// SetNonActive calls this with isInit true, so closing the panel also resets the index to
        /// 0 and snaps the hidden cursor to slot 0 at the default size.
        /// </summary>
        private void CursorEnable(bool isVisible, bool isInit)
        {
            cursorController.SetCursorActive(isVisible);

            if (isInit)
            {
                currentCursorIndex = 0;

                FoodStruct[] foodStructs = contentsFood.Foods;
                Vector3 pos = foodStructs[currentCursorIndex].gameObject.transform.localPosition;

                cursorController.InitCursor(pos, defaulCursorSize);
            }
        }

        /// <summary>
        /// Horizontal movement needs at least two unlocked slots. With just one, the cursor stays
        /// put, although the move sound still plays.
        /// </summary>
        private bool IsMoveable()
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();

            int activeSlotNum = 0;
            foreach (var req in recipe.RequiredFoods)
            {
                if (req.IsUnlocked)
                {
                    ++activeSlotNum;
                }
            }

            return activeSlotNum > 1;
        }

        /// <summary>
        /// Wraps around the slots and skips locked ones; at least one slot must be unlocked for the
        /// loop to end. Adding slotNum keeps the operand non-negative, so with 4 slots, index 0 and
        /// sign -1 the result is (0-1+4)%4 = 3.
        /// </summary>
        private void UpdateCursor(int sign)
        {
            FoodStruct[] foodStructs = contentsFood.Foods;

            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            int slotNum = recipe.RequiredFoods.Length;
            int nexIndex = currentCursorIndex;

            do
            {
                nexIndex = (nexIndex + sign + slotNum) % slotNum;

            } while (!recipe.RequiredFoods[nexIndex].IsUnlocked);

            UpdateCursorDirect(nexIndex);
        }

        private void UpdateCursorDirect(int index)
        {
            currentCursorIndex = index;

            FoodStruct[] foodStructs = contentsFood.Foods;
            FoodStruct foodStruct = foodStructs[currentCursorIndex];

            Vector3 pos = foodStruct.gameObject.transform.localPosition;
            // The cursor tweens over 0.3 s instead of snapping, and its size is left unchanged.
            cursorController.PositionTo(pos, true, 0.3f);
        }

        private void MoveParent(bool isIn)
        {
            Vector3 endPos = isIn ? movePos : defaultPos;

            // iTween is applied to moveObjParent rather than to this object, so the panel slide
            // does not interfere with the cursor's own tweens.
            iTween.MoveTo(moveObjParent, iTween.Hash(
                "position", endPos,
                "easetype", iTween.EaseType.easeOutExpo,
                "islocal", true,
                "time", 0.5f,
                "ignoretimescale", PauseManager.IsPaused
                ));
        }

        private void Update()
        {
            // All input is ignored while a standard dialogue is open. Because this return comes
            // before the axis updates, the axis helpers are not advanced during that time either.
            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0)
            {
                return;
            }

            // The axes are advanced once per frame before any PressedInterval or Current read in
            // the handlers below.
            InputHelper.Horizontal.Update();
            InputHelper.Vertical.Update();

            if (isSelectCookButton)
            {
                CookButtonUpdate();
            }
            else
            {
                NormalUpdate();
            }
        }

        private void NormalUpdate()
        {
            // The branches are checked in priority order (cancel, remove, decide or click,
            // keyboard or stick movement, then mouse hover), so at most one action happens per
            // frame.
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                SetNonActive();
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
            }
            else if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove))
            {
                RemoveSelectedFood();
                foodListManager.SetCheckMarkFromFood(true);

                SetRecipeInfo(recipeListManager.GetCurrentRecipe());

                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
            }
            else if (InputHelper.GetButtonDown(InputAlias.Decide) || this.MouseClickOnSelectButton() || itemFrameMouseOverlap.PointerDown)
            {
                // For a locked slot SetItemListOperable returns without handing over input, yet
                // the cursor still pauses and snaps and the sound still plays.
                SetItemListOperable();
                cursorController.PauseAnimation();

                CursorJumpToSelectSlot();
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
            }
            else
            {
                // Read once, so the branch condition and the inner check use the same hover state.
                bool isMouseOverlapCookButton = mouseOverlapCookButton.PointerOverlaped;

                if (InputHelper.Horizontal.PressedInterval())
                {
                    if (IsMoveable())
                    {
                        float horizontal = InputHelper.Horizontal.Current;
                        // Zero counts as right, so a neutral reading moves the cursor forward.
                        int sign = (horizontal >= 0.0f) ? 1 : -1;

                        MoveSlot(sign);
                    }
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else if (InputHelper.Vertical.PressedInterval() || isMouseOverlapCookButton)
                {
                    // The cook button can only be reached while the recipe is cookable, by
                    // pressing down (negative vertical) or hovering the button. Pressing up only
                    // plays the move sound.
                    if (recipeListManager.IsCookEnable())
                    {
                        float vertical = InputHelper.Vertical.Current;
                        if (vertical < 0.0f || isMouseOverlapCookButton)
                        {
                            isSelectCookButton = true;
                            Vector3 position = cookButton.RectTransform.position;
                            // This target is a world position, while the size tweens to the
                            // button's size over the same 0.5 s.
                            SetCursorMove(position, 0.5f, cursorCookButtonSize, false);
                        }
                    }

                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else
                {
                    int overlapCursorIndex = MouseOverlapCursorIndex();
                    if (overlapCursorIndex >= 0)
                    {
                        // The snap runs while the index is still the old value. It stops all
                        // cursor tweens and restores the default size, and then MoveSlotDirect
                        // tweens the cursor to the hovered slot.
                        CursorJumpToSelectSlot();
                        currentCursorIndex = overlapCursorIndex;
                        MoveSlotDirect(currentCursorIndex);

                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                }
            }
        }

        private void CookButtonUpdate()
        {
            // The cursor stays paused while the cook dialogue is open; OnCookCancel resumes it.
            if (InputHelper.GetButtonDown(InputAlias.Decide) || this.mouseOverlapCookButton.PointerClick)
            {
                cursorController.PauseAnimation();
                recipeListManager.CreateCookDialogue();
            }
            else if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                SetNonActive();
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
            }
            else if (InputHelper.Vertical.PressedInterval() || this.itemFrameMouseOverlap.PointerDown)
            {
                float vertical = InputHelper.Vertical.Current;
                // A press on the item frame with no vertical input leaves Current at 0, which also
                // passes this test and returns the cursor to the slot.
                if (vertical >= 0.0f)
                {
                    isSelectCookButton = false;
                    CursorMoveToSelectSlot();
                    RefreshRecipeInfo();
                }
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else
            {
                int overlapCursorIndex = MouseOverlapCursorIndex();
                if (overlapCursorIndex >= 0)
                {
                    // Hovering an unlocked slot leaves the cook button and goes straight to that
                    // slot, with no separate snap.
                    this.currentCursorIndex = overlapCursorIndex;
                    isSelectCookButton = false;
                    CursorMoveToSelectSlot();
                    RefreshRecipeInfo();
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
            }
        }

        /// <summary>
        /// Tweens both position and size over 0.5 s, which is used when returning from the cook
        /// button.
        /// </summary>
        private void CursorMoveToSelectSlot()
        {
            FoodStruct[] foodStructs = contentsFood.Foods;
            FoodStruct foodStruct = foodStructs[currentCursorIndex];

            Vector3 pos = foodStruct.gameObject.transform.localPosition;
            SetCursorMove(pos, 0.5f, defaulCursorSize, true);
        }

        /// <summary>
        /// Stops every cursor tween and snaps position and size at once, with no animation.
        /// </summary>
        private void CursorJumpToSelectSlot()
        {
            FoodStruct[] foodStructs = contentsFood.Foods;
            FoodStruct foodStruct = foodStructs[currentCursorIndex];

            Vector3 pos = foodStruct.gameObject.transform.localPosition;
            cursorController.InitCursor(pos, defaulCursorSize);
        }

        private void MoveSlot(int sign)
        {
            UpdateCursor(sign);
            RefreshRecipeInfo();
        }

        private void MoveSlotDirect(int index)
        {
            UpdateCursorDirect(index);
            RefreshRecipeInfo();
        }

        /// <summary>
        /// Re-reads the current recipe and reloads the food list so that both reflect the newly
        /// selected slot.
        /// </summary>
        private void RefreshRecipeInfo()
        {
            SetRecipeInfo(recipeListManager.GetCurrentRecipe());
            foodListManager.ReloadItemFoodList();
        }

        private void SetCursorMove(Vector3 to, float time, Vector3 size, bool isLocal)
        {
            cursorController.PositionTo(to, isLocal, time);
            cursorController.SizeTo(size, time, iTween.LoopType.none);
        }

        private void SetItemListOperable()
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            var replace = contentsFood.Foods[currentCursorIndex].Replacement;
            RequiredFoodInfo requiredFoodInfo = recipe.GetRequiredFoodInfo(replace);

            // The slot is looked up by its replacement key here rather than by index. A locked
            // slot keeps input on this panel.
            if (!requiredFoodInfo.IsUnlocked)
            {
                return;
            }

            foodListManager.enabled = true;
            foodListManager.CursorEnable(true);

            // Disabling this component stops its Update, so input stays with the food list until
            // SetEnable turns it back on.
            enabled = false;
            uiChanger.SetControllerUIs("RecipeListSelectFood");
        }

        private void RemoveSelectedFood()
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            var requiredFood = contentsFood.Foods[currentCursorIndex];

            // Clearing the slot means setting it to null food with count 0. The displayed food is
            // cleared separately afterwards.
            recipe.SetFoodToSlot(null, 0, requiredFood.Replacement);
            contentsFood.RemoveFood(requiredFood.Replacement);
            recipeDetail.UpdateRecipeInfo(recipe);
        }

        /// <summary>
        /// Reverses SetEnable: control returns to the recipe list, the cook button and food list
        /// are hidden, the cursor resets to slot 0, and the panel slides back.
        /// </summary>
        private void SetNonActive()
        {
            recipeListManager.SetEnable();
            cookButton.gameObject.SetActive(false);
            foodListManager.gameObject.SetActive(false);
            foodListManager.CursorEnable(false);
            foodListManager.enabled = false;

            enabled = false;
            CursorEnable(false, true);
            itemWindow.gameObject.SetActive(false);
            MoveParent(false);
            uiChanger.SetControllerUIs("RecipeListTop");
        }

        /// <summary>
        /// The cursor starts on the cook button only when every slot is filled and the recipe is
        /// flagged as cooking.
        /// </summary>
        private bool IsSetCookButton()
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            if (!recipe.IsAllSlotFilled)
            {
                return false;
            }

            if (!recipe.IsCooking)
            {
                return false;
            }

            return true;
        }

        private void SetSelectedItemInfo()
        {
            RecipeItemInfo recipe = recipeListManager.GetCurrentRecipe();
            RequiredFoodInfo[] requiredFoodInfos = recipe.RequiredFoods;

            FoodStruct[] foodStructs = contentsFood.Foods;
            FoodStruct foodStruct = foodStructs[currentCursorIndex];

            RequiredFoodInfo requiredFoodInfo = recipe.GetRequiredFoodInfo(foodStruct.Replacement);

            Sprite flameSprite = contentsFood.FoodLockIcon;

            bool isSetFood = requiredFoodInfo.IsSetFood;
            bool isUnlocked = requiredFoodInfo.IsUnlocked;
            Sprite icon = requiredFoodInfo.Icon;
            string name = requiredFoodInfo.Name;
            string count = string.Format(SupportTextNum, requiredFoodInfo.Count);
            int rank = requiredFoodInfo.Rank;
            int added = requiredFoodInfo.AddedValue;
            string flavor = requiredFoodInfo.Flavor;

            // A filled slot shows the full food details. An empty slot shows only an icon and a
            // name.
            if (isSetFood)
            {
                itemWindow.SetFoodInfo(icon, name, count, rank, added, flavor);
            }
            else
            {
                // This overwrites TextID on the serialized reference before every lookup, so the
                // shared reference always holds this ID afterwards.
                textReference.TextID = "RecipeList_Necessary01";

                string noMatchSlotText = LocalizedTextRepository.Find(textReference);
                var freeSprite = contentsFood.FlameFoodFreeIcon;

                // A Free slot shows the free-slot icon and the localized "RecipeList_Necessary01"
                // text; any other slot shows the icon and localized name of its category.
                bool isFreeSlot = requiredFoodInfo.Type == FoodstuffSlot.SlotType.Free;
                icon = isFreeSlot ? freeSprite : requiredFoodInfo.Slot.GetFlameIcon();
                name = isFreeSlot ? noMatchSlotText : requiredFoodInfo.Slot.GetLocalizedName();

                string info = name;
                itemWindow.SetInfo(icon, info);
            }
        }

        public bool MouseClickOnSelectButton()
        {
            // True only when the selector reports a click on the slot the cursor is already on, so
            // clicking a different slot does not count as Decide.
            return this.mouseOverlapMenuCursorSelector.PointClick(currentCursorIndex);
        }

        /// <summary>
        /// Returns -1 when no slot is hovered or when the hovered slot is locked; otherwise it
        /// returns the hovered index. The selector index is used directly to read RequiredFoods.
        /// </summary>
        public int MouseOverlapCursorIndex()
        {
            int res = this.mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();

            if (res < 0) { return -1; }

            var recipeInfo = recipeListManager.GetCurrentRecipe();
            if (!(recipeInfo.RequiredFoods[res].IsUnlocked)) return -1;

            return res;
        }
    }
}
