/*
 * Turns a popup into a wait-for-key dialogue. It replaces the message with a localized prompt,
 * then asks KeyBindConditionRepository to scan a new key for the action name and input number
 * stored by SetScanParam. SetScanParam is static, so its values are shared by all instances and
 * must be set before the scan begins. Update moves from Start to Scan once this is the topmost
 * Standard dialogue, its animation has finished, it is ready and it is not done. It then hides the
 * popup once the repository stops scanning.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class DialogueKeybind : DialoguePopup
    {
        enum State
        {
            Start,
            Scan
        }

        private static string scanActionName;
        private static int scanInputNo;

        [SerializeField]
        private LocalizedTextReference keyWaitDialogMsg;

        private State state;

        public static void SetScanParam(string actionName, int inputNo)
        {
            scanActionName = actionName;
            scanInputNo = inputNo;
        }

        protected override void Start()
        {
            base.Start();

            // メッセージを書き換える
            string keyWaitDialogMsgStr = LocalizedTextRepository.Find(keyWaitDialogMsg);
            messageText.text = keyWaitDialogMsgStr;


            state = State.Start;
        }

        protected override void Update()
        {
            switch (state)
            {
                case State.Start:
                    {

                        if (dialogueManager.GetLastItemInList(DialogueManager.DialogType.Standard) != this)
                        {
                            break;
                        }
                        if (!guiAnimationController.IsAnimationFinished())
                        {
                            break;
                        }
                        if (!isReady)
                        {
                            break;
                        }
                        if (isDone)
                        {
                            break;
                        }

                        // スキャン開始
                        SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.ChangeScankey(scanActionName, scanInputNo);
                        // Switching state right after the request means ChangeScankey runs only
                        // once.
                        state = State.Scan;
                        break;
                    }

                case State.Scan:
                    {
                        if (!SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.Scaning)
                        {
                            // 終了
                            HideComplete();
                        }
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }
    }
}
