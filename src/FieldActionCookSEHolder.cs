/*
 * Maps cooking clip names to sound keys for the cooking station. LoadUseCookAnimSE preloads
 * through SEPlayer the sound of every step in an animation set. GetCookAnimSE returns string.Empty
 * for clips without a sound, and callers treat that as silence.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionCookSEHolder : MonoBehaviour
    {
        [SerializeField]
        private CookAnimSE[] arrayCookSE;

        public void LoadUseCookAnimSE(FieldActionCookAnimHolder.CookAnimations animInfo)
        {
            FieldActionCookAnimHolder.CookAnimInfo[] aArray = animInfo.AnimInfo;
            foreach(FieldActionCookAnimHolder.CookAnimInfo a in aArray)
            {
                // A clip that appears in several steps is requested once per step.
                this.LoadCookAnimSE(a.cookAnim);
            }
        }

        public void LoadCookAnimSE(string animName)
        {
            string clipName = this.GetCookAnimSE(animName);
            if (!string.IsNullOrEmpty(clipName) )
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.LoadAudioClip(clipName);
            }
        }

        public string GetCookAnimSE(string animName)
        {
            foreach (CookAnimSE cookAnimSE in arrayCookSE)
            {
                // Linear search, so if a clip name appears twice, the first entry wins.
                if(cookAnimSE.CookAnimName == animName)
                {
                    return cookAnimSE.KeySE;
                }
            }
            return string.Empty;
        }


        [System.Serializable]
        public class CookAnimSE
        {
            [SerializeField]
            private string cookAnimName = string.Empty;

            [SerializeField]
            private string keySE = string.Empty;

            public string CookAnimName { get { return this.cookAnimName; } }

            public string KeySE { get { return this.keySE; } }
        }

    }
}
