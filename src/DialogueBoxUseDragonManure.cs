/*
 * Asks whether to use dragon manure. It shows the message, the player's manure count from the item
 * inventory, and a fixed row of buttons chosen with horizontal input or the mouse. It follows the
 * same sequence as the horizontal box: Start initialises, starts DialogWait and calls
 * PlayerControll(false); Update waits until the box is on top, ready and done animating;
 * OnEnterButton stores the index and hides before OnHideComplete reports it. Mouse hover is read
 * only when no key acted that frame, and hover over a button that is not interactable is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>ダイアログボックス（竜の肥料使用確認用）</summary>
    public class DialogueBoxUseDragonManure : DialogueBase
    {
        [SerializeField]
        private Text messageText;
        
        [SerializeField]
        private Image backGround;
        
        [SerializeField]
        private RectTransform cursor;

        [SerializeField]
        private ColorButton[] buttons;

        [SerializeField]
        private GUIAnimationController animController;

        /// <summary>
        /// Shows the inventory's manure count, read once in Initialize.
        /// </summary>
        [SerializeField]
        private Text manureCountText;

        private DialogueManager dialogueManager;
        private int currentIndex;
        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;  // カーソルを動かさない訓練施設のダイアログ用にマウスでもボタン判定できるように

        // ========================
        // public methods
        // ========================

        public void OnHideComplete()
        {
            PlayerControll(true);
            dialogueManager.RemoveDialogue(this);
            dialogueElement.OnEnterButton(currentIndex);
        }

        // ========================
        // private methods
        // ========================
        
        private void Start()
        {
            dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;

            Initialize();
            float waitTime = dialogueElement.WatiTime;
            // The coroutine is started by name, so the method must keep the name DialogWait.
            StartCoroutine("DialogWait", waitTime);
            PlayerControll(false);

            SetSE();
            OpenSE();
        }
        
        private void Update()
        {
            if (dialogueManager.GetLastItemInList(DialogueManager.DialogType.Standard) != this)
            {
                return;
            }
            if (!isReady)
            {
                return;
            }

            if (IsPlayingAnim())
            {
                return;
            }

            InputHelper.Horizontal.Update();

            float horizontal;
            int sign;

            // Cancel reports -1. Update does not return afterwards, but the else-if chain still
            // skips the other branches for this frame.
            if (dialogueElement.EnableCancel && InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                OnEnterButton(-1);
                CloseSE();
            }
            else if (InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(currentIndex))
            {
                OnEnterButton(currentIndex);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
            }
            else if (InputHelper.Horizontal.PressedInterval())
            {
                horizontal = InputHelper.Horizontal.Current;
                // Non-negative horizontal input lowers the index with wrap-around. With 2 buttons
                // at index 1, +1 gives (2+2)%2 = 0.
                sign = horizontal >= 0 ? -1 : 1;
                currentIndex += sign;
                currentIndex = (currentIndex + buttons.Length) % buttons.Length;
                this.CursorUpdate();

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else if (this.UpdateMouseOverlapCursorIndex())
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
        }

        private void Initialize()
        {
            currentIndex = dialogueElement.DefaultIndex;

            messageText.text = dialogueElement.MessageText;

            // ボタンやボタンのテキストの設定
            for (int i = 0; i < buttons.Length; i++)
            {
                // Each prefab button takes the text at its own index, so ButtonsText must have at
                // least buttons.Length entries.
                buttons[i].SetText(dialogueElement.ButtonsText[i]);
            }

            // 所持している竜の肥料の数を反映
            int haveManureCount = SingletonMonoBehaviour<ItemInventory>.Instance.DragonManure.Count;
            manureCountText.text = haveManureCount.ToString();

            // The cursor is placed before mouse detection is set up.
            this.CursorUpdate();
            if (mouseOverlapMenuCursorSelector == null)
            {
                mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
            }

            mouseOverlapMenuCursorSelector.Resize(buttons.Length);
            for (int i = 0; i < buttons.Length; ++i)
            {
                // MouseOverlapMenu components are added at runtime rather than found on the
                // prefab, and each is registered under its button index.
                MouseOverlapMenu newMouseOverlapMenu = buttons[i].gameObject.AddComponent<MouseOverlapMenu>();
                mouseOverlapMenuCursorSelector.Add(newMouseOverlapMenu, i);
            }
        }

        public override void OnEnterButton(int index)
        {
            // Set to -1 on cancel and kept until OnHideComplete passes it on.
            currentIndex = index;

            if (animController == null)
            {
                OnHideComplete();
            }
            else
            {
                animController.Hide( true );
            }
        }

        // カーソルの位置を更新
        private void CursorUpdate()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Select(i == currentIndex);
            }

            var targetButton = buttons[currentIndex];
            cursor.localPosition = targetButton.RectTransform.localPosition;
        }

        // アニメーション中かどうかを返す
        private bool IsPlayingAnim()
        {
            if (animController == null)
            {
                return false;
            }

            return !animController.IsAnimationFinished();
        }

        /// <summary>
        /// Returns true only when hover lands on a different, interactable button, after moving the
        /// selection there; a negative index means no button is under the pointer.
        /// </summary>
        private bool UpdateMouseOverlapCursorIndex()
        {
            int newIndex = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
            if (newIndex < 0)
            {
                return false;
            }
            if (!buttons[newIndex].IsInteractable)
            {
                return false;
            }
            if (currentIndex == newIndex)
            {
                return false;
            }
            
            currentIndex = newIndex;
            CursorUpdate();
            return true;
        }
    }
}
