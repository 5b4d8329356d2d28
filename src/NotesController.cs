/*
 * Drives one scrolling rhythm note. NotesStart places it and enables input, and NoteUpdate is then
 * called each tick. Each update slides the note along the start-to-just-timing line, reports one
 * miss if it passes the judge point untapped, and ends the note past the disappear point. TapNote
 * marks a hit and plays a fade-and-grow before ending. Every end unregisters the note from the
 * CookActionManager and destroys it, so GameManager must be set before any of this runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class NotesController : MonoBehaviour
    {
        [SerializeField]
        private Image noteArrow;
        /// <summary>
        /// food icon image.
        /// </summary>
        [SerializeField]
        private Image foodIcon;

        private CookActionManager gameManager;
        public CookActionManager GameManager { set { gameManager = value; } }
        private bool enableInput;
        public bool EnableInput { get { return enableInput; } }
        private bool isPlayed;//タップを正しく検知したときにtrueにする
        private bool isJudged;//このノーツについて正誤判定したかどうか
        public bool IsJudged { get { return isJudged; } }
        private float duration;

        /// <summary>
        /// 入力キーコード.
        /// </summary>
        private string keyCode = InputAlias.Sort;
        public string Key { get { return keyCode; } set { keyCode = value; } }
        private int index = -1;
        public int Index { get { return index; } set { index = value; } }

        public Image FoodIcon { get { return foodIcon; } }

        /// <summary>
        /// 入力待ち時間の最大値.
        /// </summary>
        private float restoreWaitTimeMax = 0.1f;
        public float RestoreWaitTimeMax { get { return restoreWaitTimeMax; } set { restoreWaitTimeMax = value; } }

        private Vector3 justTimePosition = Vector3.zero;
        private Vector3 noteStartPosition = Vector3.zero;

        /// <summary>
        /// 入力受付開始
        /// </summary>
        public void NotesStart(Vector3 startPosition, Vector3 justTimePos, float duration)
        {
            enableInput = true;
            // duration is the travel time from startPosition to justTimePos and must be nonzero,
            // since NoteUpdate divides by it.
            this.duration = duration;
            justTimePosition = justTimePos;
            noteStartPosition = startPosition;

            transform.localPosition = startPosition;
        }

        //正しくタップされたとき
        public void TapNote()
        {
            // Setting both flags stops movement and blocks the miss check in NoteUpdate for the
            // rest of the note's life.
            isPlayed = true;
            isJudged = true;

            var time = 0.2f;
            // Over 0.2 seconds the arrow and icon fade from alpha 1 to 0 through SetAlpha while
            // the note grows to 2.5 times; the fade's completion calls NotesEnd.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1f,
                "to", 0f,
                "time", time,
                "onupdate", "SetAlpha",
                "onupdatetarget", gameObject,
                "oncomplete", "NotesEnd",
                "oncompletetarget", gameObject,
                "ignoretimescale", PauseManager.IsPaused));
            iTween.ScaleTo(gameObject, iTween.Hash(
                 "x", 2.5f,
                  "y", 2.5f,
                   "time", time,
                     "ignoretimescale", PauseManager.IsPaused));
        }

        public void NotesEnd()
        {
            // Reached from the tap fade, from NoteUpdate past the disappear point, or from
            // outside; each path removes the note from the manager before destroying it.
            gameManager.RemoveNotes(this);
            Destroy(gameObject);
        }

        public void NoteUpdate(float time, Vector3 judgePos, Vector3 disappearPos)
        {
            Vector3 pos = transform.localPosition;

            if (enableInput && !isPlayed)
            {
                // Passing the judge point without a tap counts as one miss; isJudged keeps it from
                // repeating, and the note keeps moving afterwards.
                if (!isJudged && pos.x > judgePos.x)
                {
                    isJudged = true;
                    gameManager.NoteMiss();
                }

                // time is divided by duration, so the note covers the whole start-to-just span
                // once the summed time equals duration; start x 0, just x 600, duration 2 and time
                // 0.5 move it 150.
                pos += (justTimePosition - noteStartPosition) * time / duration;

                transform.localPosition = pos;
            }

            // This check runs even after a tap or before NotesStart, using the current position.
            if (pos.x >= disappearPos.x)
            {
                NotesEnd();
                return;
            }
        }

        /// <summary>
        /// Target of the tap fade's onupdate; it applies the same alpha to both images and keeps
        /// their colors.
        /// </summary>
        private void SetAlpha(float a)
        {
            Color color = noteArrow.color;
            color.a = a;
            noteArrow.color = color;

            color = foodIcon.color;
            color.a = a;
            foodIcon.color = color;
        }
    }
}
