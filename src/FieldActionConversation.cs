/*
 * Lets the player talk to this object by pressing Action, but only after the screen fade has
 * finished. Update passes the attached ConversationTrigger's conversation to the static Talk
 * method, which starts the ConversationSequencer singleton and turns the player toward the
 * speaker. IsRunning then blocks further presses until the sequencer's static OnFinished event
 * clears it.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionConversation : FieldAction
    {
        private ConversationTrigger conversationTrigger;

        // Use this for initialization
        private void Start()
        {
            this.conversationTrigger = this.GetComponent<ConversationTrigger>();

            // The event is static and keeps a reference to this handler, so OnDestroy removes it.
            ConversationSequencer.OnFinished += this.ConversationOnFinished;
        }

        // OnDestroy is called when the MonoBehaviour will be destroyed
        private void OnDestroy()
        {
            ConversationSequencer.OnFinished -= this.ConversationOnFinished;
        }

        private void ConversationOnFinished()
        {
            // Every instance subscribes to the static event, so the end of any conversation clears
            // this flag on all of them.
            this.IsRunning = false;
        }

        // Update is called once per frame
        private void Update()
        {
            if (!this.IsActive)
            {
                return;
            }

            if (this.IsRunning)
            {
                return;
            }

            // フェードインが終了していない時は何もしない
            if (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
            {
                return;
            }

            if (InputHelper.GetButtonDown(InputAlias.Action) && this.conversationTrigger != null)
            {
                // 会話を開始しました
                if (FieldActionConversation.Talk(this.gameObject, this.conversationTrigger.conversation))
                {
                    this.IsRunning = true;
                }
            }
        }

        /// <summary>
        /// Being static, it can start a conversation without this component. It returns false only
        /// when the conversation is null.
        /// </summary>
        public static bool Talk(GameObject speaker, Conversation conversation)
        {
            // 会話ない時
            if (conversation == null)
            {
                Debug.LogError("会話なし");
                return false;
            }

            // 会話シーケンサー起動
            SingletonMonoBehaviour<ConversationSequencer>.Instance.StartConversation(conversation, speaker);

            // プレイヤーを話者に向ける
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            Utility.LookAtXY(player.transform, speaker.transform);

            // 会話を開始しました
            return true;
        }
    }
}
