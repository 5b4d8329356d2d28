/*
 * Shows a row of button hints, one per entry of a MenuControllerKey: a key sprite, or key-name
 * text when there is no sprite, a button that opens key configuration for that action, and a
 * localized label. SetNavi rebuilds the row and records the last input device and gamepad setting.
 * LateUpdate rebuilds the row when either of those changes, and runs layout alignment once per
 * request, including after a language change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class NaviFlameUI : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextPath menuText;
        [SerializeField]
        private LocalizedTextPath steamText;
        [SerializeField]
        private LocalizedTextPath keynameText;

        [SerializeField]
        private Image[] buttonImage;
        [SerializeField]
        private Text[] buttonText;

        // keyconfigボタンが無効な場合の、keyname表示用テキスト
        // ボタンに表示される文字がanyButtonじゃなくなるので、専用の設定方法になっています。
        [SerializeField]
        private Text[] keyNameText;

        /// <summary>
        /// Set by SetNavi, RefreshNavi and language changes, and cleared in LateUpdate, so
        /// alignment runs at most once per frame, after the texts have been updated.
        /// </summary>
        private bool requestAlignment;

        private MenuControllerKey menuControllerKey;
        private bool lastInputKeybord;
        /// <summary>
        /// Records the subscription so OnDestroy unsubscribes only if Start actually ran.
        /// </summary>
        private bool registLanguageChanged;

        private int gamepadNo;

        /// <summary>
        /// LateUpdate sets this when the input device or gamepad setting differs from the snapshot;
        /// on a later frame SetNavi rebuilds the row, takes a new snapshot and clears the flag.
        /// </summary>
        private bool requestNaviRefresh;

        public LocalizedTextPath SteamTextPath { get { return steamText; } }
        public LocalizedTextPath MenuTextPath { get { return menuText; } }

        void Start()
        {
            LocaleRepository.OnLanguageChanged += OnLanguageChanged;
            registLanguageChanged = true;
        }

        void OnDestroy()
        {
            if(registLanguageChanged)
            {
                LocaleRepository.OnLanguageChanged -= OnLanguageChanged;
            }
        }

        private void OnLanguageChanged()
        {
            requestAlignment = true;
        }


        public void SetNavi(MenuControllerKey uiKeyInfo)
        {
            menuControllerKey = uiKeyInfo;
            lastInputKeybord = KeyBindConditionRepository.Instance.LastInputKeybord;
            gamepadNo = OptionInfo.Instance.GamePad;
            requestNaviRefresh = false;
            // Every hint is hidden first, so slots beyond the number of keys stay hidden.
            for (int i = 0; i < buttonImage.Length; i++)
            {
                buttonImage[i].enabled = false;
            }
            for (int i = 0; i < buttonText.Length; i++)
            {
                buttonText[i].enabled = false;
            }
            if (keyNameText != null)
            {
                for (int i = 0; i < keyNameText.Length; i++)
                {
                    keyNameText[i].enabled = false;
                }
            }

            // Keys beyond the number of images are dropped. textIds and buttonText are indexed
            // with the same i, so they must be at least as long.
            for (int i = 0; i < uiKeyInfo.keys.Length; i++)
            {
                if (i >= buttonImage.Length)
                {
                    break;
                }
                var action = uiKeyInfo.keys[i];
                var textId = uiKeyInfo.textIds[i];
                var matchAction = InputHelper.LastInputMatchKeyName(ControllerUIData.KeyToActionName(action));

                // キーコンフィグのマネージャから、アクションに対してのキー取得
                // 空のスプライトを返すInputKeyが登録されているので、常にnullチェック必要
                var key = InputKeyRepository.Instance.Find(matchAction);
                if (key != null && key.sprite != null)
                {
                    buttonImage[i].enabled = true;
                    buttonImage[i].sprite = key.sprite;
                }
                else
                {
                    //key null 時はキーコンフィグが開かないので、キーコンフィグを開けるボタンに仕立てるのはムリ。
                    buttonImage[i].enabled = false;
                    buttonImage[i].sprite = null;

                    // The key-name fallback is shown only when a matching text slot exists.
                    if (keyNameText != null && i < keyNameText.Length && keyNameText[i] != null)
                    {
                        keyNameText[i].enabled = true;
                        var setter = keyNameText[i].GetComponent<LocalizedTextSetter>();
                        setter.SetTextID(matchAction);
                    }
                }

                // Hintのキーコンフィグ表示ボタン
                var inputButton = buttonImage[i].gameObject.GetComponent<InputKeyButton>();
                if(inputButton == null)
                {
                    inputButton = buttonImage[i].gameObject.AddComponent<InputKeyButton>();
                }
                inputButton.SetAction(ControllerUIData.KeyToActionName(action));

                buttonText[i].enabled = true;
                var textSetter = buttonText[i].gameObject.GetComponent<LocalizedTextSetter>();
                if (textSetter == null)
                {
                    textSetter = buttonText[i].gameObject.AddComponent<LocalizedTextSetter>();
                }
                // Steamのテキストは常に読み込み可能なわけじゃないので、あったら使って、無かったらMenuを使う。
                if (LocalizedTextRepository.Exist(new LocalizedTextReference(steamText, textId)))
                {
                    textSetter.SetTextPath(steamText);
                }
                else
                {
                    textSetter.SetTextPath(menuText);
                }
                textSetter.SetTextID(textId);
            }

            requestAlignment = true;

        }

        // searchBaseUIを更新する必要がある場合に呼ぶ
        public void RefreshAlignment()
        {
            // Lays out the key images, key-name texts and labels together with a fixed spacing
            // argument.
            ControllerUIChanger.AlignmentButtonUIs(buttonImage, keyNameText, buttonText, 32f);
        }

        // ボタンテキストだけじゃなく、Key画像の差し替えもしたい場合に呼ぶ
        public void RefreshNavi()
        {
            SetNavi(menuControllerKey);
            requestAlignment = true;
        }

        void LateUpdate()
        {
            if (requestNaviRefresh)
            {
                // Before the first SetNavi there is nothing to rebuild, so the flag stays set and
                // is checked again on each frame.
                if (menuControllerKey != null)
                {
                    SetNavi(menuControllerKey);
                }
            }

            if(lastInputKeybord != KeyBindConditionRepository.Instance.LastInputKeybord 
                || gamepadNo != OptionInfo.Instance.GamePad)
            {
                requestNaviRefresh = true;
            }

            if (requestAlignment)
            {
                RefreshAlignment();
                requestAlignment = false;
            }
        }
    }

}
