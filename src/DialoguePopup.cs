/*
 * Message popup that shows text and an optional image, waits for its open animation and wait time,
 * then closes on a click, Cancel or Decide. Only the last registered Standard dialogue reacts, so
 * stacked popups close from the top down. Closing first plays the hide animation; HideComplete
 * then removes the popup from DialogueManager and forwards -1 to the element callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class DialoguePopup : DialogueBase
    {
        [SerializeField]
        protected Text messageText;

        [SerializeField]
        private Image image;

        /// <summary>
        /// 画像名で検索して表示するSprite配列
        /// </summary>
        [SerializeField]
        private Sprite[] imageSprites;

        [SerializeField]
        private MenuControllerKey uiKeyInfo;

        protected DialogueManager dialogueManager;
        protected GUIAnimationController guiAnimationController;

        /// <summary>
        /// Set once HideComplete runs, so input after the close is ignored.
        /// </summary>
        protected bool isDone = false;


        public override void OnEnterButton( int index )
        {
            // RemoveDialogue runs before the element callback, so the next queued Standard element
            // has already been passed to DialogueCreator when the callback runs.
            dialogueManager.RemoveDialogue( this );
            dialogueElement.OnEnterButton( index );
        }

        public override void SetUIKey()
        {
            // Assigned here too because DialogueManager.RemoveDialogue calls this on the popup
            // that becomes last in the list; without uiKeyInfo the navigation frame is left as it
            // is.
            dialogueManager = DialogueManager.Instance;
            if ( uiKeyInfo )
            {
                dialogueManager.NaviFlame.gameObject.SetActive( true );
                dialogueManager.NaviFlame.SetNavi( uiKeyInfo );
            }
        }

        protected virtual void Start()
        {
            dialogueManager = DialogueManager.Instance;
            SetUIKey();

            Initialize();

            guiAnimationController = GetComponent<GUIAnimationController>();

            // SE
            SetSE();
            OpenSE();

            float waitTime = dialogueElement.WatiTime;
            // isReady comes from DialogueBase and gates Update; the coroutine is started by name
            // with the element's wait time as its argument.
            StartCoroutine( "DialogWait", waitTime );
        }

        protected virtual void Update()
        {
            // 一番奥に居るダイアログより下がったタイミングで次のダイアログを呼ぶように
            if ( dialogueManager.GetLastItemInList( DialogueManager.DialogType.Standard ) != this )
            {
                return;
            }

            // アニメーションウェイト
            if ( !guiAnimationController.IsAnimationFinished() )
            {
                return;
            }

            // 待機時間ウェイト
            if ( !isReady )
            {
                return;
            }

            // ダイアログが閉じ終わっていた場合は, 以下の処理を受け付けない
            if ( isDone )
            {
                return;
            }

            // A left click anywhere counts, not only on the popup.
            if ( Input.GetKeyDown( KeyCode.Mouse0 )
              || InputHelper.GetButtonDown( InputAlias.Cancel )
              || InputHelper.GetButtonDown( InputAlias.Decide ) )
            {
                // Only starts the hide animation and the close sound; removal happens in
                // HideComplete.
                guiAnimationController.Hide( true );
                CloseSE();
            }
        }

        private void Initialize()
        {
            if ( messageText )
            {
                messageText.text = dialogueElement.MessageText;
            }

            SetImageSprite();
        }

        /// <summary>
        /// Sprite配列に設定した画像を表示する.
        /// </summary>
        private void SetImageSprite()
        {
            // Spriteが設定されていた場合,
            if ( dialogueElement.Sprite != null )
            {
                image.sprite = dialogueElement.Sprite;
            }
            else // Sprite配列に登録したもののうち、画像名が一致した画像を表示する
            {
                for ( int i = 0; i < imageSprites.Length; i++ )
                {
                    // Matches by sprite asset name; if nothing matches, the image keeps whatever
                    // sprite it already had.
                    if ( imageSprites [i].name == dialogueElement.SpriteName )
                    {
                        image.sprite = imageSprites [i];
                        break;
                    }
                }
            }
        }

        public void HideComplete()
        {
            dialogueManager.NaviFlame.gameObject.SetActive( false );
            OnEnterButton( -1 );
            isDone = true;
        }
    }
}
