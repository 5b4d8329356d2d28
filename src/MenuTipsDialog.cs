/*
 * Shows a paged help dialogue for the text ID carried by a TipsDialogueElement. Start builds the
 * help frame from dialogPrefab, fades the canvas in and fills the frame. Unless an overlay UI
 * scene is active, it also stops player control and pauses the game. Update reacts only while this
 * is the topmost standard dialogue and the GUI animation has finished: page keys flip pages, and
 * Cancel or Decide start the hide animation and fade-out. OnEnterButton undoes the pause and
 * control lock, removes the dialogue and disposes the frame.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuTipsDialog : DialogueBase
    {
        /// <summary>
        /// Sound key played only when MovePage reports that the page changed.
        /// </summary>
        private static readonly string PageSE = "UiPage";
        
        [SerializeField]
        private GameObject dialogPrefab;

        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private MenuControllerKey uiKeyInfo;

        [SerializeField]
        private CanvasGroup canvasGroup;

        private TipsDialogueElement tipsElement;
        private MenuHelpFlame helpFlame;
        private GUIAnimationController guiAnimationController;
        private GUIAnimationScale guiAnimationScale;
        private DialogueManager dialogueManager;
        private EventAnimationHelper eventAnimationHelper;
        


        /// <summary>
        /// The key navigation bar is shown only while MenuCommonCanvasSetter.IsVisible is false,
        /// while OnEnterButton hides it in every case.
        /// </summary>
        public override void SetUIKey()
        {
            this.dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
            if (MenuCommonCanvasSetter.IsVisible == false)
            {
                this.dialogueManager.NaviFlame.SetNavi(this.uiKeyInfo);
                this.dialogueManager.NaviFlame.gameObject.SetActive(true);
            }
        }

        public void HideComplete()
        {
            this.OnEnterButton(-1);
        }

        /// <summary>
        /// Pause and control are restored only under the same IsOverlayUIScene check that Start
        /// used to take them, so the two stay paired as long as the flag does not change in
        /// between.
        /// </summary>
        public override void OnEnterButton(int index)
        {
            this.dialogueManager.NaviFlame.gameObject.SetActive(false);

            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene == false)
            {
                if (PlayerController.ActiveInstance != null)
                    PlayerController.ActiveInstance.IsEnableControll = true;
                SingletonMonoBehaviour<PauseManager>.Instance.Resume();
            }


            this.dialogueManager.RemoveDialogue(this);
            dialogueElement.OnEnterButton(-1); //To set the proper behaviour when it's closed.
            this.helpFlame.Dispose();
        }

        private void Start()
        {
            GameObject flameObj =
                Instantiate(dialogPrefab, transform, false);
            helpFlame = flameObj.GetComponent<MenuHelpFlame>();

            guiAnimationController = GetComponent<GUIAnimationController>();
            guiAnimationScale = GetComponent<GUIAnimationScale>();

            // The fade length comes from the OnStart entry of GUIAnimationScale, so the canvas
            // alpha and the scale animation take the same time.
            StarFadeAnimation(Getduration(GUIAnimation.AnimationType.AnimationTypeOnStart), 0f, 1f);

            this.dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;

            // Initialize needs helpFlame, so it must run after the prefab is instantiated above.
            Initialize();
            SetUIKey();
            OpenSE();

      
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene == false)
            {
                if (PlayerController.ActiveInstance != null)
                    PlayerController.ActiveInstance.IsEnableControll = false;
           
                SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            }
        }

        private void Update()
        {
            var dialogueList = dialogueManager.GetLastItemInList(DialogueManager.DialogType.Standard);
            // Input is ignored while another standard dialogue is above this one or while an
            // animation is still playing.
            if (dialogueList != this) return;

            if (!guiAnimationController.IsAnimationFinished()) return;
            {
                if (InputHelper.GetButtonDown(InputAlias.Cancel) ||
                    InputHelper.GetButtonDown(InputAlias.Decide))
                {
                    // The dialogue is not removed here; this starts the hide and the fade-out, and
                    // removal happens in OnEnterButton.
                    guiAnimationController.Hide(true);
                    StarFadeAnimation(Getduration(GUIAnimation.AnimationType.AnimationTypeHide), 1f, 0f);
                    CloseSE();
                }
                else if (InputHelper.PageRightDown())
                {
                    if (helpFlame.MovePage(1))
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, PageSE);
                    }
                }
                else if (InputHelper.PageLeftDown())
                {
                    if (helpFlame.MovePage(-1))
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, PageSE);
                    }
                }
            }
        }

        private void Initialize()
        {
            this.tipsElement =
                this.dialogueElement as TipsDialogueElement;

            // The help ID serves both as the text ID and as the ID handed to MenuHelpData.
            this.textReference.TextID = this.tipsElement.helpID;

            string text = LocalizedTextRepository.Find(this.textReference);
            MenuHelpData helpData = new MenuHelpData(text, this.textReference.TextID);
            helpData.LoadImage();
            this.helpFlame.SetInfo(helpData);
        }


        private void StarFadeAnimation(float time, float from, float to)
        {
            Hashtable hashTable = new Hashtable();
            hashTable.Add("time", time);
            hashTable.Add("from", from);
            hashTable.Add("to", to);
            hashTable.Add("ignoretimescale", true);
            // iTween calls this method by name on the game object each update, so renaming
            // OnUpdateCanvasGroupAlpha breaks the fade; ignoretimescale makes it run on unscaled
            // time.
            hashTable.Add("onupdate", "OnUpdateCanvasGroupAlpha");

            iTween.ValueTo(gameObject, hashTable);
        }

        private void OnUpdateCanvasGroupAlpha(float value)
        {
            this.canvasGroup.alpha = value;
        }

        private float Getduration(GUIAnimation.AnimationType type)
        {
            GUIAnimationScale.GUIAnimationScaleData[] Array = guiAnimationScale.GetGUIAnimationScaleData;
            float Duration = 0;

            // If several entries share the type, the last one wins; with no match the duration is
            // 0.
            for (int i = 0; i < Array.Length; i++)
            {
                if (Array[i].animationType == type)
                {
                    Duration = Array[i].duration;
                }
            }

            return Duration;
        }

    }
}
