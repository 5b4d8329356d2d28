/*
 * Runs a first-launch screen where the player picks one of three languages with left and right
 * input, shown by a moving cursor and swapped button sprites. Update is a small state machine.
 * Mode 0 reads input. Mode 1 waits for the option save thread to finish after a language is
 * applied. Mode 2 does nothing once the title has been started. The blur effect is turned on at
 * start, if a blur controller exists, and turned off when leaving for the title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class AsiaLanguageSelector : MonoBehaviour
    {
        [SerializeField]
        GameObject Cursor;
        [SerializeField]
        Image zhtwButton;
        [SerializeField]
        Image koButton;
        [SerializeField]
        Image jaButton;
        [SerializeField]
        NaviFlameUI naviFlameUI;
        [SerializeField]
        MenuControllerKey keySetDefault;
        [SerializeField]
        Sprite buttonSpriteSelect;
        [SerializeField]
        Sprite buttonSpriteUnselect;

        /// <summary>
        /// Buttons in cursor order. This order must match the id array in ScenesSwitchi, where
        /// index 0 is zh-tw, 1 is ko and 2 is ja.
        /// </summary>
        Image[] CursorPoint;
        /// <summary>
        /// Starts at 0. Start neither moves the cursor nor sets sprites, so both stay as placed in
        /// the scene until the first move.
        /// </summary>
        int selectNo;
        int mode;

        void Start()
        {
            naviFlameUI.SetNavi(keySetDefault);
            if (!SingletonMonoBehaviour<MenuBlurController>.IsNullInstance)
            {
                SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
            }
            CursorPoint = new Image[3];
            CursorPoint[0] = zhtwButton;
            CursorPoint[1] = koButton;
            CursorPoint[2] = jaButton;
        }

        void Update()
        {
            switch (mode)
            {
                case 0:
                    // The horizontal axis is refreshed here, before ButtonSelect reads
                    // PressedInterval and Current in the same frame.
                    InputHelper.Horizontal.Update();
                    ScenesSwitchi();
                    ButtonSelect();
                    break;
                case 1:
                    if (SingletonMonoBehaviour<OptionInfoSaveThread>.Instance.InProcess)
                    {
                        break;
                    }
                    // Mode is set to 2 before StartTitle, so later frames do nothing and the title
                    // is started once.
                    mode = 2;
                    StartTitle();
                    break;
                case 2:
                    break;
            }
        }

        void ScenesSwitchi()
        {
            if (InputHelper.GetButtonDown(InputAlias.Decide))
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kDecideMenuContents);

                string[] id = { "zh-tw", "ko", "ja" };
                // selectNo picks the id, so the cursor index and the language always agree.
                LocaleRepository.ChangeLanguage(id[selectNo]);
                // The save runs on OptionInfoSaveThread. Mode 1 keeps this screen waiting in
                // Update until InProcess turns false.
                SingletonMonoBehaviour<OptionInfoSaveThread>.Instance.StartSave();
                mode = 1;
            }
        }

        void ButtonSelect()
        {
            if (InputHelper.Horizontal.PressedInterval())
            {
                if (InputHelper.Horizontal.Current > 0)
                {
                    // Moving right from the last button wraps to 0, and moving left from 0 wraps
                    // to the last. With three buttons, right from 2 gives 0 and left from 0 gives
                    // 2.
                    if (selectNo < CursorPoint.Length - 1)
                    {
                        selectNo++;
                        SetCursorPoint();
                    }
                    else
                    {
                        selectNo = 0;
                        SetCursorPoint();
                    }
                }
                else if (InputHelper.Horizontal.Current < 0)
                {
                    if (selectNo <= 0)
                    {
                        selectNo = CursorPoint.Length - 1;
                        SetCursorPoint();
                    }
                    else
                    {
                        selectNo--;
                        SetCursorPoint();
                    }
                }
                // Plays on every interval press, whatever the direction.
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
        }

        void SetCursorPoint()
        {
            // The cursor takes the world position of the chosen button's RectTransform.
            Cursor.transform.position = CursorPoint[selectNo].rectTransform.position;
            SetSprite();
        }

        void SetSprite()
        {
            // All three buttons are reset first, so for selectNo 0 to 2 exactly one shows the
            // selected sprite.
            zhtwButton.sprite = buttonSpriteUnselect;
            koButton.sprite = buttonSpriteUnselect;
            jaButton.sprite = buttonSpriteUnselect;
            switch (selectNo)
            {
                case 0:
                    zhtwButton.sprite = buttonSpriteSelect;
                    break;
                case 1:
                    koButton.sprite = buttonSpriteSelect;
                    break;
                case 2:
                    jaButton.sprite = buttonSpriteSelect;
                    break;
                default:
                    break;
            }

        }

        void StartTitle()
        {
            SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
        }
    }
}
