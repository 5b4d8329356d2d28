/*
 * Drives a PlayMaker state machine that shows a speech-bubble message. StartMessage writes the
 * speaker, name and text into FSM variables and applies a skin's sprites, tail height and text
 * margins. It then fires the FSM's StartMessage event, and the FSM's finished flag is read back
 * through Finished. Start must run before StartMessage or Finished, because it caches that flag.
 * Start also pushes the option-defined character wait time into the FSM and re-applies it whenever
 * options change.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{

    /// <summary>
    /// メッセージウィンドウ。
    /// </summary>
    public class MessageWindow : MonoBehaviour
    {
        /// <summary>
        /// PlaymakerFSM
        /// </summary>
        public PlayMakerFSM messageWindowFSM = null;

        /// <summary>
        /// デフォルトのスキン。
        /// </summary>
        public MessageWindowSkin defaultSkin;

        /// <summary>
        /// 背景画像。
        /// </summary>
        public Image frameImage;

        /// <summary>
        /// 吹き出しのしっぽ。
        /// </summary>
        public Image tailImage;

        /// <summary>
        /// 吹き出しの尻尾Transform。
        /// </summary>
        public RectTransform tailTransform;

        /// <summary>
        /// テキストのRectTransform
        /// </summary>
        public RectTransform textTransform;

        /// <summary>
        /// しっぽのオブジェクト。メッセージウィンドウ本体の座標を含むため、調整用の独立した親オブジェクトを持つ。
        /// </summary>
        public GameObject windowTail;

        /// <summary>
        /// True from StartMessage until Update sees the FSM finished; Close sends its event only
        /// while this is set.
        /// </summary>
        private bool opened;

        private FsmBool fsmFinished;

        /// <summary>
        /// メッセージ表示開始。
        /// </summary>
        /// <param name="speaker">吹き出しの元となる画像。</param>
        /// <param name="speakerName">メッセージの送り主の名前</param>
        /// <param name="text">表示テキスト</param>
        /// <param name="skin">ウィンドウスキン</param>
        /// <param name="disableTail">吹き出しのしっぽを非活性化する</param>
        public void StartMessage(GameObject speaker, string speakerName, string text, MessageWindowSkin skin = null, bool disableTail = false)
        {
            // Reset first, so Finished does not report the previous message as done.
            fsmFinished.Value = false;
            var speakerObj = messageWindowFSM.FsmVariables.GetFsmGameObject("speakerObj");
            speakerObj.Value = speaker;
            var speakerNameString = messageWindowFSM.FsmVariables.GetFsmString("speakerName");
            speakerNameString.Value = speakerName;
            var message = messageWindowFSM.FsmVariables.GetFsmString("message");
            message.Value = text;

            if (skin == null)
            {
                skin = defaultSkin;
            }

            frameImage.sprite = skin.frame;
            tailImage.sprite = skin.tail;

            var fsmInt = messageWindowFSM.FsmVariables.GetFsmInt("messageWindowSkinType");
            // The FSM only learns whether the default skin is used (0) or any other skin (1).
            fsmInt.Value = skin == defaultSkin ? 0 : 1;

            if (tailTransform != null)
            {
                var tailPos = tailTransform.localPosition;
                tailPos.y = skin.tailY;
                tailTransform.localPosition = tailPos;
            }

            if (textTransform != null)
            {
                // A negative sizeDelta shrinks the text rect relative to its anchors; a left-right
                // margin of 12 gives -24 in width.
                textTransform.sizeDelta = new Vector2(skin.textMarginLeftRight * -2, skin.textMarginTopBottom * -2);
            }

            if (windowTail != null)
            {
                windowTail.SetActive(!disableTail);
            }

            messageWindowFSM.Fsm.Event("StartMessage");

            opened = true;
        }

        /// <summary>
        /// メッセージウィンドウを閉じる。
        /// </summary>
        public void Close()
        {
            // Nothing is sent when no message is open or the current one has already finished.
            if (!Finished && opened)
            {
                messageWindowFSM.Fsm.Event("Close");
            }
        }

        public bool Finished { get { return fsmFinished.Value; } }

        protected void Start()
        {
            fsmFinished = messageWindowFSM.FsmVariables.GetFsmBool("finished");

            SetWaitCharaTime();

            // Removed again in OnDestroy, so a destroyed window is not called back when options
            // are applied.
            OptionSystemContorol.OnApplyOptions += SetWaitCharaTime;
        }

        protected void Update()
        {
            if (opened && Finished)
            {
                opened = false;
            }
        }

        private void OnDestroy()
        {
            OptionSystemContorol.OnApplyOptions -= SetWaitCharaTime;
        }

        private void SetWaitCharaTime()
        {
            var waitCharaTime = messageWindowFSM.FsmVariables.GetFsmFloat("waitCharaTime");
            waitCharaTime.Value = OptionInfo.Instance.MessageWaitSpeed;
        }
    }
}
