/*
 * Builds one row of the key binding list for a single action: a localized action name plus a
 * primary and a secondary KeyBindButton, both set up with that action. Initialize must run first,
 * because it fetches the two buttons that OnResetDefault, SetHighlight and both properties rely
 * on. The owner of the list then forwards reset and highlight calls to each row.
 */
namespace BRIMELIN
{
    using UnityEngine;
    using UnityEngine.UI;

    public class OptionKeyBindListItem : MonoBehaviour
    {
        public class Model
        {
            public string action;
        }

        [SerializeField]
        private Image baseFrame;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Image primaryFrame;
        [SerializeField]
        private Image secondaryFrame;
        [SerializeField]
        private LocalizedTextReference textReference;
        [SerializeField]
        LocalizedTextPath actionNamesPath;

        private Model model;

        private KeyBindButton primaryButton;
        private KeyBindButton secondaryButton;

        private NaviFlameUI naviFlameUI;

        public void Initialize(Model model, NaviFlameUI naviFlameUI, GameObject keyWaitDialogPrefab)
        {
            this.model = model;

            // actionNamesPath may be null; SetText then falls back to the path of textReference.
            SetText(nameText, this.actionNamesPath, model.action);

            primaryButton = primaryFrame.GetComponent<KeyBindButton>();
            secondaryButton = secondaryFrame.GetComponent<KeyBindButton>();

            // Both buttons get the same action, so they edit two separate bindings of one action.
            primaryButton.Init(model.action, naviFlameUI, keyWaitDialogPrefab);
            secondaryButton.Init(model.action, naviFlameUI, keyWaitDialogPrefab);
        }

        public KeyBindButton KeyBindButtonSecondary => secondaryButton;
        public KeyBindButton KeyBindButtonPrimary => primaryButton;

        public void OnResetDefault()
        {
            primaryButton.OnResetDefault();
            secondaryButton.OnResetDefault();
        }

        /// <summary>
        /// Only one of the two buttons is highlighted at a time; the other is cleared by passing
        /// null.
        /// </summary>
        public void SetHighlight(Sprite sprite, bool primary)
        {
            if (primary)
            {
                primaryButton.SetHighlight(sprite);
                secondaryButton.SetHighlight(null);
            }
            else
            {
                primaryButton.SetHighlight(null);
                secondaryButton.SetHighlight(sprite);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            if (model == null) return;
        }

        void SetText(Text text, LocalizedTextPath textPath, string textValue)
        {
            // Reuses an existing LocalizedTextSetter or adds one, so repeated Initialize calls do
            // not stack components.
            LocalizedTextSetter localizedTextSetter = text.GetComponent<LocalizedTextSetter>();
            if (localizedTextSetter == null)
            {
                localizedTextSetter = text.gameObject.AddComponent<LocalizedTextSetter>();
            }

            LocalizedTextPath localizedTextPath = textPath;
            localizedTextSetter.SetTextID(textValue);
            if (localizedTextPath == null)
            {
                localizedTextPath = this.textReference.TextPath;
            }
            localizedTextSetter.UpdateText(localizedTextPath, textValue);
        }
    }
}
