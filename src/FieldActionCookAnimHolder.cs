/*
 * Keeps serialized cooking animation sets in two groups and picks one by music length and cooking
 * method. Music under 15 seconds selects the seven-second group and anything longer the
 * fifteen-second group. Within that group the first set with a matching method is returned, or
 * null when none matches. Each set lists steps, each with a clip name, a position and a look-at
 * target derived from that position.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionCookAnimHolder : MonoBehaviour
    {
        [SerializeField]
        private CookAnimations[] sevenSecondsAnims;

        [SerializeField]
        private CookAnimations[] fifteenSecondsAnims;

        public CookAnimations GetCookAnimFromSeconds(float sec, CookingMethod method)
        {
            // For example, 14.9 seconds selects the short group and exactly 15 seconds selects the
            // long group.
            bool isShortAction = sec < 15f;
            return this.GetCookAnim(isShortAction, method);
        }

        private CookAnimations GetCookAnim(bool isShortAction, CookingMethod method)
        {
            CookAnimations[] animArray = isShortAction ? this.sevenSecondsAnims : this.fifteenSecondsAnims;
            foreach (CookAnimations anims in animArray)
            {
                if (anims.Method == method)
                {
                    return anims;
                }
            }
            return null;
        }

        /// <summary>
        /// 料理アニメ情報
        /// </summary>
        [System.Serializable]
        public class CookAnimInfo
        {
            public string cookAnim;
            public Transform cookPos;

            private Transform lookAt;

            /// <summary>
            /// Lazily caches the first child of cookPos. If cookPos has no children, the value
            /// stays null and the search repeats on each read.
            /// </summary>
            public Transform LookAt
            {
                get
                {
                    if (this.lookAt == null)
                    {
                        foreach (Transform trans in this.cookPos)
                        {
                            this.lookAt = trans;
                            break;
                        }
                    }
                    return this.lookAt;
                }
            }
        }

        [System.Serializable]
        public class CookAnimations
        {
            [SerializeField]
            private CookingMethod method;

            [SerializeField]
            private CookAnimInfo[] animInfo;

            public CookingMethod Method { get { return this.method; } }
            public CookAnimInfo[] AnimInfo { get { return this.animInfo; } }
        }
    }
}
