/*
 * Sets up a support window in one of several layouts: ingredient details with food rank and
 * flavor, recipe details with recipe rank and dish color, a single centred sentence with an image,
 * an empty default frame, or a locked frame. Each layout method first turns every content element
 * on through SetContentsEnable, then switches off what it does not use, so the result does not
 * depend on the layout shown before. The main text's original local position is captured the first
 * time any position is set, and the detail layouts reuse it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// サポートウインドウの表示設定コンポーネント
    /// </summary>
    public class SupportWindowSetter : MonoBehaviour
    {
        /// <summary>
        /// 表示する料理画像
        /// </summary>
        [SerializeField]
        private Image image;

        /// <summary>
        /// 風味情報などを表示するフレーム画像
        /// </summary>
        [SerializeField]
        private Image flavorFlame;

        /// <summary>
        /// 背景にあるフレーム画像
        /// </summary>
        [SerializeField]
        private Image backFlame;

        /// <summary>
        /// 風味情報が表示されているテキスト
        /// </summary>
        [SerializeField]
        private Text flavorText;

        /// <summary>
        /// レシピ本文が表示されているテキスト
        /// </summary>
        [SerializeField]
        private Text mainText;

        /// <summary>
        /// サブテキスト
        /// </summary>
        [SerializeField]
        private Text subText;

        /// <summary>
        /// レシピランク表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuRecipeRankSetter recipeRank;

        /// <summary>
        /// 食材ランク表示コンポーネント
        /// </summary>
        [SerializeField]
        private MenuFoodRankSetter foodRank;

        /// <summary>
        /// 背景表示コンポーネントの通常画像
        /// </summary>
        [SerializeField]
        private Sprite normalFlameSprite;

        /// <summary>
        /// 背景表示コンポーネントのロックされた画像
        /// </summary>
        [SerializeField]
        private Sprite lockedFlameSprite;

        /// <summary>
        /// 色フレームオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject dishColorFlame;

        /// <summary>
        /// 色表示コンポーネント
        /// </summary>
        [SerializeField]
        private Image colorImage;

        /// <summary>
        /// デフォルトのテキスト座標取得済み判定
        /// </summary>
        private bool isInitDefaultPos = false;

        /// <summary>
        /// デフォルトのテキスト座標の保持値
        /// </summary>
        private Vector3 defaultTextPos = Vector3.zero;

        /// <summary>
        /// デフォルトのテキスト座標
        /// </summary>
        private Vector3 DefaultTextPos
        {
            get
            {
                // The getter captures the position first, so it never returns the zero initial
                // value.
                InitDefaultTextPos();

                return defaultTextPos;
            }
        }

        /// <summary>
        /// 各表示を食材ページに設定する
        /// </summary>
        public void SetFoodInfo(Sprite sprite, string mainSentence, string subSentence, int baseRank, int addValueRank, string flavor = "")
        {
            // Starts with everything visible, then hides the recipe rank and the color frame.
            SetContentsEnable(true);

            recipeRank.gameObject.SetActive(false);

            // The color frame and the color image are optional and are checked with Unity's object
            // test.
            if(this.dishColorFlame)
            {
                this.dishColorFlame.SetActive(false);
            }

            this.backFlame.sprite = normalFlameSprite;

            this.image.sprite = sprite;
            SetMainTextPos(this.DefaultTextPos);
            this.mainText.alignment = TextAnchor.MiddleLeft;
            this.mainText.text = mainSentence;
            this.subText.text = subSentence;

            this.foodRank.SetFoodRank(baseRank, addValueRank);

            // flavor defaults to empty, which leaves the flavor text blank but still enabled.
            this.flavorText.text = flavor;
        }

        /// <summary>
        /// 各表示をレシピページに設定する
        /// </summary>
        public void SetRecipeInfo(Sprite sprite, string mainSentence, string subSentence, int baseRank, int addValueRank, int foodStuffBonus, DishColor dishColor)
        {
            SetContentsEnable(true);

            foodRank.gameObject.SetActive(false);
            // The flavor frame and text are shown only in the food layout.
            this.flavorFlame.enabled = false;
            this.flavorText.enabled = false;

            if (this.dishColorFlame)
            {
                // The color frame is shown unless the dish color is marked invisible.
                this.dishColorFlame.SetActive(!dishColor.isInvisible);
            }

            this.backFlame.sprite = normalFlameSprite;

            this.image.sprite = sprite;
            SetMainTextPos(this.DefaultTextPos);
            this.mainText.alignment = TextAnchor.MiddleLeft;
            this.mainText.text = mainSentence;
            this.subText.text = subSentence;

            this.recipeRank.SetRecipeRank(baseRank, addValueRank, foodStuffBonus);

            if(this.colorImage)
            {
                this.colorImage.color = dishColor.color;
            }
        }

        /// <summary>
        /// 最低限情報を設定める
        /// </summary>
        public void SetInfo(Sprite sprite, string sentence)
        {
            SetContentsEnable(true);

            this.flavorFlame.enabled = false;
            this.flavorText.enabled = false;
            // subText is disabled only here; the next SetContentsEnable(true) turns it back on.
            this.subText.enabled = false;
            this.recipeRank.gameObject.SetActive(false);
            this.foodRank.gameObject.SetActive(false);

            if (this.dishColorFlame)
            {
                this.dishColorFlame.SetActive(false);
            }

            this.backFlame.sprite = normalFlameSprite;

            this.image.sprite = sprite;
            // A zero local position with centre alignment places the sentence at the centre of its
            // parent, while the detail layouts return it to the captured default.
            SetMainTextPos(Vector3.zero);
            this.mainText.alignment = TextAnchor.MiddleCenter;
            this.mainText.text = sentence;
        }

        /// <summary>
        /// サポートウインドウの中身の表示状態を設定する
        /// </summary>
        public void SetContentsEnable(bool isEnable)
        {
            this.flavorFlame.enabled = isEnable;
            this.flavorText.enabled = isEnable;
            this.image.enabled = isEnable;
            this.mainText.enabled = isEnable;
            this.subText.enabled = isEnable;

            // Both rank objects follow isEnable here, and the layout methods then hide whichever
            // one they do not use.
            this.recipeRank.gameObject.SetActive(isEnable);
            this.foodRank.gameObject.SetActive(isEnable);

            if (this.dishColorFlame)
            {
                this.dishColorFlame.SetActive(isEnable);
            }
        }

        /// <summary>
        /// 標準のウインドウのみ表示する
        /// </summary>
        public void SetWindowDefaultOnly()
        {
            SetContentsEnable(false);

            // Contents are hidden, and only the frame sprite differs between the default and
            // locked windows.
            this.backFlame.sprite = normalFlameSprite;
        }

        /// <summary>
        /// ロックウインドウを表示する
        /// </summary>
        public void SetWindowLocked()
        {
            SetContentsEnable(false);

            this.backFlame.sprite = lockedFlameSprite;
        }

        /// <summary>
        /// 本文テキストの座標を設定する
        /// </summary>
        private void SetMainTextPos(Vector3 pos)
        {
            // Capturing before the assignment keeps the original position even when SetInfo's zero
            // is the first position ever set.
            InitDefaultTextPos();

            this.mainText.rectTransform.localPosition = pos;
        }

        /// <summary>
        /// デフォルトのテキスト座標を取得する
        /// </summary>
        private void InitDefaultTextPos()
        {
            // The capture happens only once, so later moves of the text do not change the stored
            // default.
            if(isInitDefaultPos)
            {
                return;
            }

            defaultTextPos = this.mainText.rectTransform.localPosition;

            isInitDefaultPos = true;
        }
    }
}
