/*
 * Drives the on-screen prompt for a field action. It places the prompt over a target through
 * UIFollowTarget and sets the action name through a LocalizedTextSetter; both components are
 * fetched lazily on first use. On enable, and whenever the last-input-keyboard flag differs from
 * the value captured in OnEnable, it resolves the key bound to "Action" for the last input device.
 * It then shows either that key's sprite or its name as localized text, adjusting the layout
 * group's padding and spacing to suit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// プレイヤーでのフィールドアクション用ガイドUI.
    /// </summary>
    public class FieldActionGuideController : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image image;

        [SerializeField]
        private UnityEngine.UI.Text keyNameText;

        [SerializeField]
        private UnityEngine.UI.Text fieldActinNameText;

        [SerializeField]
        private UnityEngine.UI.HorizontalLayoutGroup horizontalLayoutGroup;

        private UIFollowTarget uiFollowTarget;

        private LocalizedTextSetter textSetter;

        // 最後のInputがキーボード入力だったかどうかのフラグ.
        private bool lastInputKeybord;

        private void Awake()
        {
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            uiFollowTarget = null;
            textSetter = null;
        }

        /// <summary>
        /// Safe to call repeatedly; only the first call looks up the component, and later calls
        /// just overwrite target, offset and scaler.
        /// </summary>
        public void SetupUIFollowTarget(Transform target, Vector2 offset, CanvasScaler canvasScaler)
        {
            if (uiFollowTarget == null)
            {
                uiFollowTarget = GetComponent<UIFollowTarget>();
            }
            uiFollowTarget.Target = target;
            uiFollowTarget.Offset = offset;
            uiFollowTarget.CanvasScaler = canvasScaler;
        }

        /// <summary>
        /// フィールドアクションのガイドを設定する.
        /// </summary>
        /// <param name="textReference">テキストリファレンス</param>
        public void SetTextReference(LocalizedTextReference textReference)
        {
            if (textSetter == null)
            {
                textSetter = fieldActinNameText.GetComponent<LocalizedTextSetter>();
            }
            textSetter.SetTextReference(textReference);
        }

        private void OnEnable()
        {
            // Captures the current input device so Update can detect a change.
            lastInputKeybord = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord;

            UpdateInputkey();
        }

        private void Update()
        {
            var controllBool = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord;

            // The stored flag is set only in OnEnable, so once the device differs this refreshes
            // on every frame.
            if (controllBool != lastInputKeybord)
            {
                UpdateInputkey();
            }
        }

        /// <summary>
        /// 最後のInputの入力から表示するキー情報を更新する.
        /// </summary>
        private void UpdateInputkey()
        {
            // Key name for "Action" on the last used input. It is both the lookup key for a sprite
            // and, failing that, the text ID shown.
            string keyName = InputHelper.LastInputMatchKeyName("Action");
            var inputKey = SingletonMonoBehaviour<InputKeyRepository>.Instance.Find(keyName);
            if (inputKey != null && inputKey.sprite != null)
            {
                // 画像使用時（画像は64x32サイズ）.
                horizontalLayoutGroup.padding = new RectOffset(0, 32, -14, -14);

                // テキスト使用時は0.
                horizontalLayoutGroup.spacing = -16;

                image.gameObject.SetActive(true);

                keyNameText.gameObject.SetActive(false);

                // KeyBindからキー画像を差し替える.
                image.sprite = inputKey.sprite;
            }
            else
            {
                // Text layout: 32 padding on each side and no spacing.
                horizontalLayoutGroup.padding = new RectOffset(32, 32, -14, -14);

                // テキスト使用時は0
                horizontalLayoutGroup.spacing = 0;

                keyNameText.gameObject.SetActive(true);

                image.gameObject.SetActive(false);

                // キーのテキスト情報を差し替えたい.
                // RefrectionからKeyCodeのテキストを入れてもいいが、
                // テキストからKeyCodeOrInputKeyへのパースが必要になるので、
                // LD用として用意したInputKeyから取るのがベター.
                LocalizedTextSetter localizedTextSetter = keyNameText.gameObject.GetComponent<LocalizedTextSetter>();
                // The key name is used directly as a localized text ID, so each key name needs a
                // matching text entry.
                localizedTextSetter.SetTextID(keyName);
            }
        }
    }
}
