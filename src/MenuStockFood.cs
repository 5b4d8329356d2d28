/*
 * Opens the food stock menu scene. Start fills the shared canvas header, then either calls
 * StockFoodManager.Store or plays the open sound, depending on CheckPlayerItem. It then pauses the
 * game, blurs the background and activates the list. Each frame Update steps aside while any
 * standard dialogue is open. Otherwise it closes the scene on Cancel by undoing the pause, blur
 * and overlay flag, or forwards input to MenuStockFoodList.ListUpdate.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class MenuStockFood : MonoBehaviour
    {
        [SerializeField]
        private MenuCommonCanvasSetter commonCanvas;

        [SerializeField]
        private Sprite iconSprite;

        [SerializeField]
        private MenuStockFoodList listObj;

        void Start()
        {
            commonCanvas.MainTitle.gameObject.SetActive(true);
            commonCanvas.MainTitle.SetTextID("MenuFoodStock_Title");
            commonCanvas.SubTitle.gameObject.SetActive(false);
            commonCanvas.MenuIcon.gameObject.SetActive(true);
            commonCanvas.MenuIcon.sprite = iconSprite;

            // When CheckPlayerItem returns true, Store is queued with NoWait instead of the open
            // sound being played; the list is activated in both cases.
            bool isNoPlayerItem = SingletonMonoBehaviour<StockFoodManager>
                .Instance.CheckPlayerItem();

            if (isNoPlayerItem == true)
            {
                SingletonMonoBehaviour<StockFoodManager>.Instance.Store(
                    DialogueManager.Timing.NoWait);
            }
            else
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kOpenMenu);
            }

            this.SetListActive();
        }

        private void Update()
        {
            // While any standard dialogue is open, such as the throw confirmation made by the
            // list, neither Cancel nor list input is read, so the dialogue keeps the input to
            // itself.
            bool isDialogOpen = SingletonMonoBehaviour<DialogueManager>.Instance.
                GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0;

            if (isDialogOpen == true)
            {
                return;
            }

            if (InputHelper.GetButtonDown(InputAlias.Cancel) == true)
            {
                // Closing reverses SetListActive: the pause and blur set there are undone here
                // before the scene is removed.
                SingletonMonoBehaviour<PauseManager>.Instance.Resume();
                SingletonMonoBehaviour<MenuBlurController>.Instance
                    .BlurEffect(false);
                SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene
                    = false;
                SceneSequencer.RemoveScene(gameObject.scene.path);

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kCloseMenu);
            }
            else
            {
                this.listObj.ListUpdate();
            }
        }

        private void SetListActive()
        {
            ControllerUIChanger controllerUIChanger =
                this.commonCanvas.InputUIChanger;
            controllerUIChanger.SetControllerUIs("FoodStockTop");

            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);

            this.listObj.gameObject.SetActive(true);
            this.listObj.Initialize();
        }
    }
}
