/*
 * Creates a MenuCursor from a prefab in Awake and moves and resizes it with iTween tweens that run
 * on this GameObject. An optional separate back image copies the cursor's position and active
 * state. SetSize, PauseAnimation and ResumeAnimation do nothing until Awake has created the
 * cursor, but SizeTo reads it directly. Position tweens are named "move" and size tweens "value",
 * so each kind can be stopped without cancelling the other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuCursorController : MonoBehaviour
    {
        [SerializeField] private GameObject cursorPrefab = default;
        [SerializeField] private Vector2 cursorSize = Vector2.one;
        [SerializeField] private bool isStandAloneCursor = false;
        [SerializeField] private Image cursorBack = default;

        private MenuCursor menuCursor;
        /// <summary>
        /// These are the endpoints of the current SizeTo tween, which SizeValue interpolates
        /// between on each update.
        /// </summary>
        private Vector2 sizeFrom = Vector3.zero;
        private Vector2 sizeTo = Vector3.zero;

        public Image CursorBack => cursorBack;

        /// <summary>
        /// Any iTween component on this object counts, so a running move tween or a running size
        /// tween both report true.
        /// </summary>
        public bool IsTweenAnimationPlaying()
        {
            iTween iTween = gameObject.GetComponent<iTween>();
            return iTween != null;
        }

        public void PositionTo(Vector3 to, bool isLocal, float time)
        {
            // Stops only the previous "move" tween, so two position tweens never fight while a
            // size tween keeps running.
            iTween.Stop(gameObject, "move");
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", to,
                "easetype", iTween.EaseType.easeOutExpo,
                "islocal", isLocal,
                "onupdatetarget", gameObject,
                "time", time,
                "ignoretimescale", PauseManager.IsPaused
                ));
        }

        public void InitCursor(Vector3 pos, Vector2 size)
        {
            // Stops every tween on the object, including size tweens, before snapping, so no later
            // tween update can overwrite the new position or size.
            iTween.Stop(gameObject);
            SetPos(pos, true);
            SetSize(size);
        }

        /// <summary>
        /// The back image receives the same coordinates in the same space. In local mode it lines
        /// up with the cursor only when both objects have the same parent space.
        /// </summary>
        public void SetPos(Vector3 pos, bool isLocal = true)
        {
            iTween.Stop(gameObject, "move");
            if (isLocal)
            {
                transform.localPosition = pos;

                if (cursorBack)
                {
                    cursorBack.rectTransform.localPosition = pos;
                }
            }
            else
            {
                transform.position = pos;
                
                if (cursorBack)
                {
                    cursorBack.rectTransform.position = pos;
                }
            }
        }

        public void SetCursorActive(bool isActive)
        {
            gameObject.SetActive(isActive);
            if (cursorBack)
            {
                cursorBack.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Unlike SetCursorActive, this only toggles the Image components, so the object and its
        /// tweens stay alive. The back image, however, is fully deactivated.
        /// </summary>
        public void SetCursorEnabled(bool enabled)
        {
            Image[] img = GetComponentsInChildren<Image>();
            if (!img.IsNullOrEmpty())
            {
                foreach (var image in img)
                {
                    image.enabled = enabled;
                }
            }

            if (cursorBack)
            {
                cursorBack.gameObject.SetActive(enabled);
            }
        }

        public void PauseAnimation()
        {
            if (menuCursor == null)
            {
                return;
            }
            menuCursor.PauseAnimation();
        }

        public void ResumeAnimation()
        {
            if (menuCursor == null)
            {
                return;
            }
            menuCursor.ResumeAnimation();
        }

        /// <summary>
        /// Tweens a plain 0-to-1 value, and SizeValue maps it onto sizeFrom→sizeTo. For example,
        /// from (128,128) to (444,95) at value 0.5 the size becomes (286,111.5).
        /// </summary>
        public void SizeTo(Vector2 to, float time, iTween.LoopType loopType = iTween.LoopType.none)
        {
            // The start is captured from the cursor's current size, so a call made in the middle
            // of another resize continues smoothly from wherever that resize had reached.
            sizeFrom = menuCursor.Cursor.rectTransform.sizeDelta;
            sizeTo = to;

            iTween.Stop(gameObject, "value");
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", time,
                "easetype", iTween.EaseType.easeOutExpo,
                "onupdatetarget", gameObject,
                "onupdate", nameof(SizeValue),
                "looptype", loopType,
                "ignoretimescale", PauseManager.IsPaused
                ));
        }

        public void SetSize(Vector2 size)
        {
            if (menuCursor == null)
            {
                return;
            }
            menuCursor.SetSize(size);
        }

        private void Awake()
        {
            // The cursor is created as a child with worldPositionStays false, so moving this
            // object moves the cursor with it.
            GameObject crsGo = Instantiate(cursorPrefab, transform, false);
            menuCursor = crsGo.GetComponent<MenuCursor>();
            menuCursor.SetSize(cursorSize);
            menuCursor.SetIsStandAlone(isStandAloneCursor);
        }

        /// <summary>
        /// iTween invokes this method by name through the "onupdate" key. The interpolation is
        /// linear in value, while the easing comes from the tween itself.
        /// </summary>
        private void SizeValue(float value)
        {
            Vector2 sizeDLt = (sizeTo - sizeFrom) * value;
            SetSize(sizeFrom + sizeDLt);
        }

    }
}
