/*
 * Shows a notification that rises by moveRange while fading in, stays fully visible for
 * fadeAutTime seconds of unscaled time, then fades out and closes itself through DialogueManager.
 * Start lays out the text and optional icon from a DialogueNotificationElement and starts the
 * iTween move and fade. After each fade, OnCompleteCanvasGroupAlpha flips showWindow, which starts
 * or stops the countdown in Update. With the default values one notification lasts 1 + 5 + 1 = 7
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class DialogueNotification : DialogueBase
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Text messageText;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private float fadeTime = 1.0f;

        /// <summary>
        /// Seconds the fully shown window stays before fading out; counted only while showWindow is
        /// true.
        /// </summary>
        [SerializeField]
        private float fadeAutTime = 5.0f;

        [SerializeField]
        private float moveTime = 1.0f;

        [SerializeField]
        private float moveRange = 50.0f;

        private Vector3 movePoint = Vector3.zero;
        private float displayTime;
        /// <summary>
        /// showWindow is true between the end of the fade-in and the start of the fade-out;
        /// animationCheck marks the running fade as the fade-out, so its completion closes the
        /// dialogue.
        /// </summary>
        private bool showWindow;
        private bool animationCheck;

        public override void OnEnterButton( int index )
        {
            // Always reports -1 to the element, whatever index was passed, then lets the manager
            // destroy this and create the next queued notification.
            dialogueElement.OnEnterButton( -1 );
            DialogueManager.Instance.RemoveDialogue( this );
        }

        void Start()
        {
            SetContents();

            // The target is moveRange units above the start, e.g. from local (0, 0, 0) with 50 it
            // moves to (0, 50, 0).
            movePoint = gameObject.transform.localPosition + (( Vector3.up ) * moveRange);

            // アニメーション開始
            StartMoveAnimation();
            StartFadeAnimation( 0, 1 );

            // SE
            SetSE();
            OpenSE();
        }

        void Update()
        {
            if ( showWindow )
            {
                // Unscaled time keeps the countdown independent of Time.timeScale, matching the
                // tweens, which also ignore the timescale.
                displayTime += Time.unscaledDeltaTime;
                if ( displayTime > fadeAutTime )
                {
                    showWindow = false;
                    animationCheck = true;
                    StartFadeAnimation( 1, 0 );
                }
            }
        }

        private void SetContents()
        {
            // Requires a DialogueNotificationElement; any other element type gives null here.
            var element = DialogueElement as DialogueNotificationElement;
            messageText.text = element.MessageText;

            // アイコンがセットされていない場合は、テキストのみ
            if ( element.icon != null )
            {
                // アイコンの表示をセット
                iconImage.enabled = true;
                iconImage.sprite = element.icon;
                iconImage.SetNativeSize();

                // 左右のマージンを考慮して、座標と横幅を調整
                var messageTextSize = element.textRect;
                messageText.rectTransform.sizeDelta = messageTextSize;

                var iconRectSize = iconImage.rectTransform.sizeDelta;
                var iconSpace = element.iconSpace;

                // Icon, gap and text are centered together around x = 0. Example: text 460, icon
                // 64, gap 16 gives width 540, start -270, icon x -238 and text x 40.
                var baseSize = messageTextSize.x + iconRectSize.x + iconSpace;
                var startPosX = -( baseSize / 2.0f );

                var iconPos = iconImage.rectTransform.localPosition;
                iconPos.x = startPosX + iconRectSize.x / 2.0f;

                var messagePos = messageText.rectTransform.localPosition;
                messagePos.x = startPosX + iconRectSize.x + iconSpace + messageTextSize.x / 2.0f;

                iconImage.rectTransform.localPosition = iconPos;
                messageText.rectTransform.localPosition = messagePos;
            }
        }

        private void StartMoveAnimation()
        {
            Hashtable ht = new Hashtable();
            ht.Add( "position", movePoint );
            ht.Add( "time", moveTime );
            ht.Add( "isLocal", true );
            ht.Add( "ignoretimescale", true );

            iTween.MoveTo( gameObject, ht );
        }

        private void StartFadeAnimation( float from, float to )
        {
            Hashtable ht = new Hashtable();
            ht.Add( "time", fadeTime );
            ht.Add( "from", from );
            ht.Add( "to", to );
            ht.Add( "ignoretimescale", true );
            // iTween invokes these callbacks by method name on this GameObject, so renaming the
            // methods breaks the fade without a compile error.
            ht.Add( "onupdate", "OnUpdateCanvasGroupAlpha" );
            ht.Add( "oncomplete", "OnCompleteCanvasGroupAlpha" );

            iTween.ValueTo( gameObject, ht );
        }

        private void OnUpdateCanvasGroupAlpha( float value )
        {
            canvasGroup.alpha = value;
        }

        private void OnCompleteCanvasGroupAlpha()
        {
            if ( animationCheck )
            {
                OnEnterButton( -1 );
            }

            // After the fade-in this turns false to true and starts the countdown; after the
            // fade-out the dialogue has already been handed to RemoveDialogue.
            showWindow = !showWindow;
            displayTime = 0;
        }
    }
}
