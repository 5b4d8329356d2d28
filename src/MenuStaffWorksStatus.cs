/*
 * Shows the staff's mood on the menu screen as a face icon, an emotion image and a localized
 * message, all chosen from a data table by condition. SetStaffCondition takes the condition either
 * from the staff works evaluation score (result mode) or from how many staff are in trouble, then
 * looks up the matching table entry for the sprite and text ID. Once a condition is set, Update
 * replays that entry's sound every loopTime seconds of PauseManager time. The IMenuAnimator
 * methods show the emotion image and the frame, and mark the animation finished.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// 店員業務評価表示コンポーネント
    /// </summary>
    public class MenuStaffWorksStatus : MonoBehaviour, IMenuAnimator
    {
        /// <summary>
        /// テキスト参照コンポーネント
        /// </summary>
        [SerializeField]
        private LocalizedTextReference textReference;

        /// <summary>
        /// 従業員状態表示オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject staffConditionFlame;

        /// <summary>
        /// 店員の顔アイコンオブジェクト
        /// </summary>
        [SerializeField]
        private Image staffsImage;
        
        /// <summary>
        /// 店員アイコンの男の子
        /// </summary>
        [SerializeField]
        private Sprite staffBrother;

        /// <summary>
        /// 店員アイコンの女の子
        /// </summary>
        [SerializeField]
        private Sprite staffSister;

        /// <summary>
        /// 従業員状態アイコンを表示するImage
        /// </summary>
        [SerializeField]
        private Image emotionImage;

        /// <summary>
        /// 従業員リスト
        /// </summary>
        [SerializeField]
        private MenuStaffConditionDataList conditionDataList;

        /// <summary>
        /// アニメーション状態判定
        /// </summary>
        private bool isAnimationFinished = false;

        /// <summary>
        /// 表情SE再生する？
        /// </summary>
        [SerializeField]
        private bool isPlayEmotionSE = true;

        /// <summary>
        /// 従業員評価状態列挙値
        /// </summary>
        public enum StaffWorkCondition
        {
            /// <summary>
            /// This is the starting value, and Update plays no sound while the condition is None.
            /// </summary>
            None = -1,
            Easy,
            Impatient,
            Pinch,
        }

        /// <summary>
        /// 従業員状態判定値
        /// </summary>
        private StaffWorkCondition currentCondition = StaffWorkCondition.None;
        
        /// <summary>
        /// 本文テキストのコンポーネント
        /// </summary>
        private Text staffsConditionText;

        /// <summary>
        /// 表情SE再生タイマー
        /// </summary>
        private float timer = 0f;

        /// <summary>
        /// ゲーム更新処理。
        /// </summary>
        private void Update()
        {

            if(currentCondition == StaffWorkCondition.None)
            {
                return;
            }

            // 再生されたくないとき
            if (!isPlayEmotionSE)
            {
                return;
            }

            // Counts down by PauseManager's delta time; after each play the timer is reset to the
            // entry's loopTime.
            timer -= PauseManager.DeltaTime;

            if(timer <= 0f)
            {
                // The entry is looked up again at each play, so a changed condition takes effect
                // at the next sound.
                var data = GetStuffConditionInfo(this.currentCondition);
                timer = data.loopTime;
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, data.fileNameSE);
            }
        }

        /// <summary>
        /// 従業員状態UIをセットする
        /// </summary>
        public void SetStaffCondition(bool isResult = false)
        {
            bool isBoy = SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsPlayerBoy;
            // A player who is not a boy gets staffBrother, and a boy gets staffSister.
            this.staffsImage.sprite = !isBoy ? this.staffBrother : this.staffSister;

            MenuStaffConditionData[] dataArray = conditionDataList.StaffConditionDataList;

            // Result mode uses the works score, and the default mode uses the count of staff in
            // trouble.
            this.currentCondition = isResult?EvaluateStaffWorks(dataArray):EvaluateStaffCondition(dataArray);

            var data = GetStuffConditionInfo(this.currentCondition);
            this.emotionImage.sprite = data.emotion;

            textReference.TextID = data.textID;
            string text = LocalizedTextRepository.Find(this.textReference);

            // The Text is found among the frame's children on the first call and reused after
            // that.
            if(this.staffsConditionText == null)
            {
                this.staffsConditionText = this.staffConditionFlame.GetComponentInChildren<Text>();
            }
            this.staffsConditionText.text = text;
        }

        /// <summary>
        /// アニメーション演出に関わるオブジェクトを表示する
        /// </summary>
        public void SetUpAnimationObj(bool isActive)
        {
            this.emotionImage.gameObject.SetActive(isActive);
            this.staffConditionFlame.SetActive(isActive);
        }

        /// <summary>
        /// 従業員評価を配列から取得する
        /// </summary>
        /// <returns> 従業員状態 </returns>
        public static StaffWorkCondition EvaluateStaffCondition(MenuStaffConditionData[] dataList)
        {
            List<StaffCondition> stuffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.GetList();

            // 悩みがある従業員のみカウント
            int count = 0;
            // Only staff flagged InTrouble are counted; for example, five staff with two in
            // trouble give a count of 2.
            foreach (var state in stuffCondition)
            {
                if (state.InTrouble)
                {
                    count++;
                }
            }

            foreach (var data in dataList)
            {
                // Bounds are inclusive and the first matching entry wins: with ranges 0–0, 1–2 and
                // 3–9, a count of 2 selects the second entry.
                if (data.troubleCountLower <= count && count <= data.troubleCountUpper)
                {
                    return data.condition;
                }
            }

            // A count outside every range falls back to the last entry; Last throws
            // InvalidOperationException when the table is empty.
            return dataList.Last().condition;
        }

        /// <summary>
        /// 従業員評価を配列から取得する
        /// </summary>
        /// <returns> 従業員状態 </returns>
        private StaffWorkCondition EvaluateStaffWorks(MenuStaffConditionData[] dataList)
        {
            int score = SingletonMonoBehaviour<CafeWorksEvaluator>.Instance.EvaluationStaffWorksScore;
            foreach (var data in dataList)
            {
                // Applies the same inclusive, first-match rule as the trouble count, here to the
                // evaluation score.
                if (data.evaluationScoreLower <= score && score <= data.evaluationScoreUpper)
                {
                    return data.condition;
                }
            }

            return dataList.Last().condition;
        }

        /// <summary>
        /// 従業員状態情報を取得する
        /// </summary>
        /// <param name="condition">従業員状態</param>
        /// <returns>情報格納クラス</returns>
        private MenuStaffConditionData GetStuffConditionInfo(StaffWorkCondition condition)
        {
            MenuStaffConditionData[] dataArray = conditionDataList.StaffConditionDataList;

            // Returns the first entry with the same condition, or the last entry when none
            // matches.
            foreach (var data in dataArray)
            {
                if (data.condition != condition)
                {
                    continue;
                }

                return data;
            }
            return dataArray.Last();
        }

        /// <summary>
        /// アニメーション再生
        /// </summary>
        public void StartAnim()
        {
            GUIAnimationController animI = this.emotionImage.GetComponent<GUIAnimationController>();
            animI.Show();

            SetUpAnimationObj(true);

            // The animation is marked finished right after Show, so IsAnimationFinished does not
            // wait for the GUI animation to play out.
            isAnimationFinished = true;
        }

        /// <summary>
        /// アニメーションスキップ
        /// </summary>
        public void SkipAnim()
        {
            // After StartAnim or an earlier skip, this does nothing.
            if (IsAnimationFinished())
            {
                return;
            }

            GUIAnimationController animI = this.emotionImage.GetComponent<GUIAnimationController>();
            animI.Show();

            SetUpAnimationObj(true);

            isAnimationFinished = true;
        }

        /// <summary>
        /// アニメーションの状態取得
        /// </summary>
        /// <returns>アニメーション再生中状態</returns>
        public bool IsAnimationFinished()
        {
            return isAnimationFinished;
        }
    }
}
