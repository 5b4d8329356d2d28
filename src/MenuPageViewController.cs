/*
 * Drives a paged menu view. StatusUpdate reads page input and steps a page index left or right.
 * The index picks a local position from pagePositions, and iTween moves this component's own
 * GameObject there, while overlay layers and arrow cursors are kept in step with the index.
 * MovePage sets isInAnimation and disables both arrows while the tween runs; OnCompleteAnim, which
 * iTween calls at the end, clears the flag and restores the arrows through SetArrows.
 * SetActiveStatusView gates the whole view on main quest progress, and while it is hidden
 * StatusUpdate ignores input.
 */
using UnityEngine;

namespace BRIMELIN {

    /// <summary>
    /// メニュー画面ページ遷移オブジェクトコントローラ
    /// </summary>
    public class MenuPageViewController : MonoBehaviour {

        /// <summary>
        /// 動かすオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject viewObj;

        /// <summary>
        /// viewObjにくっ付けるレイヤーオブジェクト群
        /// </summary>
        [SerializeField]
        private GameObject[] overlayLayers;

        /// <summary>
        /// 各ページの相対座標(親はviewObj)
        /// </summary>
        [SerializeField]
        private Vector3[] pagePositions;

        /// <summary>
        /// 右向き状態の矢印オブジェクト
        /// </summary>
        [SerializeField]
        private MenuArrowCursor rightArrow;

        /// <summary>
        /// 左向き状態の矢印オブジェクト
        /// </summary>
        [SerializeField]
        private MenuArrowCursor leftArrow;

        /// <summary>
        /// 矢印オブジェクトのX軸オフセット
        /// </summary>
        [SerializeField]
        private float arrowsOffsetX = 64f;

        /// <summary>
        /// ページ遷移時ながらのSE
        /// </summary>
        private static readonly string PageSE = "UiPage";

        /// <summary>
        /// 現在のページ番号
        /// </summary>
        private int pageIndex = 0;

        /// <summary>
        /// 移動アニメーション中判定
        /// </summary>
        private bool isInAnimation = false;

        /// <summary>
        /// 表示中判定
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// ページIndex
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
        }

        /// <summary>
        /// 移動アニメーション中判定
        /// </summary>
        public bool IsInAnimation
        {
            get { return isInAnimation; }
        }

        /// <summary>
        /// ページビューの表示状態を設定する
        /// </summary>
        /// <param name="isActive">表示状態</param>
        /// <param name="viewProgress">表示するクエスト進行度、表示条件を達成してない場合は非表示になる。デフォルトだと常に表示状態となる</param>
        public void SetActiveStatusView(bool isActive, int viewProgress = -1)
        {
            int questMainProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

            // With the default viewProgress of -1 the view is visible for any progress of -1 or
            // more. A hidden result also makes StatusUpdate skip all input until this method is
            // called again.
            isVisible = questMainProgress >= viewProgress;

            if (!isVisible)
            {
                this.viewObj.SetActive(false);
                this.leftArrow.gameObject.SetActive(false);
                this.rightArrow.gameObject.SetActive(false);
                return;
            }
            // Layers and arrows are refreshed below even when isActive is false, so they already
            // match the page index when the view is shown again.
            this.viewObj.SetActive(isActive);
            this.leftArrow.gameObject.SetActive(isActive);
            this.rightArrow.gameObject.SetActive(isActive);
            SetOverlayLayers();
            SetArrows();
        }

        /// <summary>
        /// レイヤーを表示する
        /// </summary>
        public void SetOverlayLayers()
        {
            for (int i = 0; i < overlayLayers.Length; i++)
            {
                // Every layer is active except the one at the current page index; with three
                // layers and pageIndex 1, layers 0 and 2 are shown and layer 1 is hidden.
                this.overlayLayers[i].SetActive(!(this.pageIndex == i));
            }
        }

        /// <summary>
        /// 矢印を表示する
        /// </summary>
        public void SetArrows()
        {
            // The left arrow is enabled only when a lower page exists, and the right only when a
            // higher one exists; on the last of three pages (index 2) only the left arrow is
            // enabled.
            bool needLeftArrow = this.pageIndex > 0;
            bool needRightArrow = this.pageIndex < this.pagePositions.Length - 1;

            // 現在表示してるレイヤーオブジェクト
            GameObject currentLayer = this.overlayLayers[this.pageIndex];
            RectTransform layerRectTransform = currentLayer.gameObject.GetComponent<RectTransform>();
            float layerSizeDeltaX = layerRectTransform.sizeDelta.x;

            // The arrows sit inside the current layer's edges: a layer 800 wide with the default
            // offset of 64 puts the left arrow at x = -336 and the right arrow at 336.
            this.leftArrow.SetLocalPosX(-1f * (layerSizeDeltaX / 2f) + this.arrowsOffsetX);
            this.rightArrow.SetLocalPosX((layerSizeDeltaX / 2f) - this.arrowsOffsetX);

            this.leftArrow.SetArrowEnable(needLeftArrow);
            this.rightArrow.SetArrowEnable(needRightArrow);
        }

        /// <summary>
        /// ステート更新処理
        /// </summary>
        public void StatusUpdate()
        {
            if (!isVisible)
            {
                return;
            }

            bool isPushedRight = InputHelper.PageRightDown();
            bool isPushedLeft = InputHelper.PageLeftDown();
            
            // Right takes precedence when both are pressed in the same frame, and the sound plays
            // only when MovePage actually moved.
            if (isPushedRight)
            {
                if (MovePage(1))
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, PageSE);
                }
            }
            else if (isPushedLeft)
            {
                if (MovePage(-1))
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, PageSE);
                }
            }
        }

        /// <summary>
        /// ページを動かす
        /// </summary>
        /// <param name="sign">正ならRIGHT、負ならLEFT</param>
        /// <returns>移動してればtrue</returns>
        private bool MovePage(int sign)
        {
            // A press during a running tween is dropped, so tweens never overlap and pageIndex
            // cannot run ahead of the view.
            if (this.isInAnimation)
            {
                return false;
            }

            int progress = this.pageIndex + sign;
            // Out-of-range steps are refused without any change; for example, sign -1 on page 0
            // gives -1 and returns false.
            if (progress >= this.pagePositions.Length || progress < 0)
            {
                return false;
            }
            this.pageIndex = progress;

            // Layers switch at once at the start of the move, while the arrows stay disabled until
            // the tween ends.
            SetOverlayLayers();
            
            Vector3 goalPosition = this.pagePositions[this.pageIndex];
            
            this.isInAnimation = true;
            this.leftArrow.SetArrowEnable(false);
            this.rightArrow.SetArrowEnable(false);
            // Moves this component's own GameObject in local space over 0.6 seconds using unscaled
            // time, then has iTween send OnCompleteAnim to it by name.
            iTween.MoveTo(this.gameObject,
                iTween.Hash("position", goalPosition,
                "time", 0.6f, "isnoretimescale", true,
                "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteAnim",
                "ignoretimescale", true, "islocal", true));

            return true;
        }

        /// <summary>
        /// アニメーション終了時のコールバック
        /// </summary>
        private void OnCompleteAnim()
        {
            // Clearing the flag here is what lets MovePage run again; SetArrows then recomputes
            // both arrows for the new page.
            this.isInAnimation = false;
            SetArrows();
        }
    }
}
