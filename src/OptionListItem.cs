/*
 * Drives one row of an options list. The row shows a name plus a value picked by index from
 * Model.valueTexts, as text or as a slider, or it becomes a text-only row when there are no value
 * texts. Initialize reads the Model, wires the arrows to horizontal input and shows the initial
 * value. SetValue is the single path that changes the shown index: it clamps or wraps it,
 * refreshes arrows, text and slider, and raises onValueChanged. Apply commits the value, Update
 * follows getObserveValueIndex and slider drags, and ResetValue reloads the initial or saved
 * index.
 */
namespace BRIMELIN
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class OptionListItem : MonoBehaviour
    {
        /// <summary>
        /// Settings handed in by the owner of the list. Each callback this row invokes is checked
        /// for null first.
        /// </summary>
        public class Model
        {
            // 値のテキストの補間方法
            public enum TextType
            {
                Plain,	// そのまま
                ID,		// 指定IDで補完する
            }

            public bool isFlipBaseFrame;	// ベースフレームを反転させるかどうか

            public TextType nameType = TextType.ID;	// 名前タイプ
            public string nameText = string.Empty;  // 直入力の名前テキスト
            public LocalizedTextPath nameTextPath;    // 名前テキストパス

            public TextType valueType;			// 値のタイプ
            public LocalizedTextPath valueTextPath; // テキストパス
            public string[] valueTexts;			// 値のテキスト

            public int initialValueIndex;	// 初期値
            public bool loop;				// ループするかどうか

            public bool slider;

            public Func<int>    getObserveValueIndex; // 監視値の取得
            public Action<int>  onValueChanged;       // [コールバック] 値変更直後
            public Action<int>  onValueApplyed;       // [コールバック] 値適応時(入力が表示値に反映された時)
            public Action<int>  onValueReset;         // [コールバック] 値リセットする
            public Func<int>    getInitialValueIndex; // リセット時の初期値取得
        }

        [SerializeField]
        private Image baseFrame;
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Image valueFrame;
        [SerializeField]
        private Image arrowLeft;
        [SerializeField]
        private Image arrowRight;
        [SerializeField]
        private Text valueText;

        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private Image slider;

        [SerializeField]
        private Image sliderBack;

        [SerializeField]
        private Image sliderRect;

        private Model model;

        private MouseOverlapMenu mouseOverlapMenu;

        // 値が入ってるかどうか
        // もし数値が存在しない場合は、リストにテキストのみ(ボタンなど)の場合となる
        private bool hasValue = true;
        public bool HasValue => this.hasValue;

        /// <summary>
        /// Last valid index into valueTexts. It is set only when valueTexts is not null, and it is
        /// the divisor for the slider fill and drag steps.
        /// </summary>
        private int maxValueIndex;

        // 現在の表示中の値Index
        private int valueIndex = -1;
        public int ValueIndex => this.valueIndex;

        // 確定済みの値Index
        private int applyedValueIndex = -1;

        public void Initialize(Model model)
        {
            this.model = model;

            // Rows without value texts become text-only rows, such as buttons.
            this.hasValue = !model.valueTexts.IsNullOrEmpty();
            if (model.valueTexts != null)
            {
                this.maxValueIndex = (model.valueTexts.Length - 1);
            }

            if (model.slider)
            {
                // SetText skips a disabled label, so slider rows never write value text.
                valueText.enabled = false;
                slider.enabled = true;
                sliderBack.enabled = true;

                // The press helper goes on the slider area so Update can detect drags there.
                this.mouseOverlapMenu = sliderRect.gameObject.AddComponent<MouseOverlapMenu>();
            }

            if (hasValue)
            {
                // A 180 degree turn around Y mirrors the frame horizontally.
                float rotationY = (model.isFlipBaseFrame) ? 180.0f : 0.0f;
                baseFrame.transform.localEulerAngles = new Vector3(0.0f, rotationY, 0.0f);

                {
                    var button = arrowLeft.gameObject.AddComponent<InputKeyButton>();
                    button.SetAction(InputAlias.UIHorizontalNegative);
                    button.SetInput(true, true, true);
                }

                {
                    var button = arrowRight.gameObject.AddComponent<InputKeyButton>();
                    button.SetAction(InputAlias.UIHorizontalPositive);
                    button.SetInput(true, true, true);
                }

                SetText(nameText, model.nameType, model.nameTextPath, model.nameText);

                // valueIndex is still -1 here, so this first SetValue always counts as a change
                // but does not raise onValueChanged.
                applyedValueIndex = model.initialValueIndex;
                SetValue(model.initialValueIndex);
            }
            else
            {
                baseFrame.enabled = false;
                arrowLeft.enabled = false;
                arrowRight.enabled = false;

                // Text-only rows centre the value frame at x = 0 and show the name in the value
                // label.
                Vector3 origin = valueFrame.transform.localPosition;
                origin.x = 0f;
                valueFrame.transform.localPosition = origin;

                SetText(valueText, model.nameType, model.nameTextPath, model.nameText);
            }
        }

        /// <summary>
        /// 値を変更する
        /// </summary>
        /// <param name="index"></param>
        /// <returns>値が変更されたかどうか</returns>
        public bool SetValue(int index)
        {
            if (model == null) return false;

            if (!hasValue) return false;

            // Setting the same index again returns false with no side effects, which keeps the
            // per-frame observe poll in Update cheap.
            if (valueIndex == index) return false;

            int oldValue = valueIndex;

            if (model.loop)
            {
                // Loop mode jumps to the opposite end instead of taking a modulo. With
                // maxValueIndex 4, index -1 gives 4, and index 5 or 9 gives 0.
                if (index < 0)
                {
                    valueIndex = maxValueIndex;
                }
                else if (maxValueIndex < index)
                {
                    valueIndex = 0;
                }
                else
                {
                    valueIndex = index;
                }
            }
            else
            {
                // Without loop, out-of-range input sticks at the ends: with maxValueIndex 4, -1
                // gives 0 and 9 gives 4.
                valueIndex = Mathf.Clamp(index, 0, maxValueIndex);
            }

            if (model.slider)
            {
                // Fill is the fraction of the range; for example, index 2 of max 4 gives 0.5.
                this.slider.fillAmount = ((float)valueIndex / (float)this.maxValueIndex);
            }

            // 値が変更されたかどうか
            bool changed = (oldValue != valueIndex);

            if (changed)
            {
                if (!model.loop)
                {
                    // 値の端だったら矢印の表示切り替え
                    arrowLeft.enabled = 0 < valueIndex;
                    arrowRight.enabled = valueIndex < maxValueIndex;
                }

                // Depending on valueType, this entry is either plain text or a localized text ID.
                string message = model.valueTexts[valueIndex];
                SetText(valueText, model.valueType, model.valueTextPath, message);

                // コールバック
                if (model.onValueChanged != null)
                {
                    // oldValue is -1 only before a value has been shown. The initial set in
                    // Initialize and each ResetValue therefore stay silent, while user or observed
                    // changes fire the callback.
                    if (0 <= oldValue)
                    {
                        model.onValueChanged(valueIndex);
                    }
                }
            }

            return changed;
        }

        // リスト項目で値を確定させた時の処理
        public void Apply()
        {
            // No comparison with the previous applied index is made, so onValueApplyed fires even
            // when nothing changed.
            applyedValueIndex = valueIndex;

            valueText.color = Color.white;

            // コールバック
            if (model.onValueApplyed != null)
            {
                model.onValueApplyed(valueIndex);
            }
        }

        public void SetHighlight(Sprite sprite)
        {
            valueFrame.overrideSprite = sprite;
        }

        private void Start()
        {
        }

        private void Update()
        {
            if (model == null) return;

            // 監視値対象がある場合
            if (model.getObserveValueIndex != null)
            {
                // Pulling the observed index each frame lets outside changes show up here;
                // SetValue returns at once when it already matches.
                int observeValueIndex = model.getObserveValueIndex();
                SetValue(observeValueIndex);
            }

            if (model.slider && this.mouseOverlapMenu != null && this.mouseOverlapMenu.PointerPush)
            {
                Vector2 sliderBackPoint;
                // A null camera is what Unity expects for a Screen Space Overlay canvas. The
                // resulting x is measured from the pivot of the slider back.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(this.sliderBack.rectTransform, Input.mousePosition, null, out sliderBackPoint);
                float sliderWidth = this.sliderBack.rectTransform.sizeDelta.x;
                float stepWidth = sliderWidth / this.maxValueIndex;
                // Width 200 and maxValueIndex 4 give a step of 50. A pointer at x = 0 gives (0 +
                // 100 + 50) / 200 = 0.75, and 0.75 × 4 truncates to index 3. SetValue then clamps
                // or wraps any out-of-range result.
                float sliderPoint = (sliderBackPoint.x + (sliderWidth / 2.0f) + stepWidth) / sliderWidth;

                int valueIndex = (int)(sliderPoint * this.maxValueIndex);
                this.SetValue(valueIndex);
            }
        }

        private void SetText(Text text, Model.TextType type, LocalizedTextPath textPath, string textValue)
        {
            // A disabled label is left unchanged whatever the text type.
            if (text.enabled == false)
            {
                return;
            }

            // ID treats textValue as a localized text ID and falls back to the path of
            // textReference when none is given. Plain writes textValue as it is.
            if (type == Model.TextType.ID)
            {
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
            else
            {
                text.text = textValue;
            }
        }

        public void ResetValue()
        {
            if (model == null) return;

            // Forcing -1 makes the next SetValue a guaranteed change that refreshes arrows and
            // text, and it keeps onValueChanged from firing for the reset.
            this.valueIndex = -1;

            if (model.getInitialValueIndex == null)
            {
                // 事前に設定された値で初期化
                SetValue(model.initialValueIndex);
            }
            else
            {
                // コールバックからの取得(設定ファイルに保存された値)
                SetValue(model.getInitialValueIndex());
            }
        }
    }
}
