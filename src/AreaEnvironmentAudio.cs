/*
 * Drives a looping sea ambience from trigger events that child colliders forward through
 * IRecieveCollisionEvent. Trigger enter and exit by the Player keep a set of the child triggers
 * currently touched, and isPlaying stays true while that set is not empty. Update runs every frame
 * except while either loader reports loading, and it compares that flag with the loop channel's
 * actual state to fade the loop in or stop it. OnDestroy stops the loop if an SEPlayer still
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIMELIN
{
    // ----------------------------------------------
    public class AreaEnvironmentAudio : MonoBehaviour, IRecieveCollisionEvent
    {
        // ----------------------------------------------
        // Serialize fields.

        [System.Serializable]
        public enum EnvType
        {
            /// <summary>
            /// Sea is the only member, and each switch below handles only this case, so any other
            /// value would produce no sound.
            /// </summary>
            Sea = 0,    // 海.
        }

        [SerializeField]
        private EnvType type;


        // ----------------------------------------------
        // Private fields.

        // 再生中か.
        private bool isPlaying;

        // Triggerに当たっている数..
        private HashSet<GameObject> stayChild = new HashSet<GameObject>();


        // ----------------------------------------------
        // MonoBehaviour's methods.
        public void OnChildCollisionEnter( Collision collision, GameObject child ) { }
        /// <summary>
        /// Collision callbacks are left empty; only trigger enter and exit affect playback.
        /// </summary>
        public void OnChildCollisionExit( Collision collision, GameObject child ) { }
        public void OnChildTriggerEnter( Collider other, GameObject child )
        {
            if ( other.tag != "Player" )
            {
                return;
            }

            // The set is keyed by child trigger, not by the Player collider, and a HashSet ignores
            // a duplicate Add, so entering the same child twice still counts it once.
            this.stayChild.Add( child );
            this.isPlaying = true;
        }

        public void OnChildTriggerExit( Collider other, GameObject child )
        {
            if ( other.tag != "Player" )
            {
                return;
            }

            this.stayChild.Remove( child );
            // Playback stops only when the last child trigger is left. With overlapping triggers A
            // and B, leaving A keeps B in the set and the sound stays on.
            if ( this.stayChild.Count > 0 )
            {
                return;
            }

            this.isPlaying = false;
        }

        // Update is called once per frame
        void Update()
        {
            // While loading, the flag is neither acted on nor lost, so it takes effect on the
            // first frame after loading ends.
            if ( SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading )
            {
                return;
            }
            if ( SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading )
            {
                return;
            }


            // 再生.
            float fadeTime = 1f;
            if ( this.isPlaying )
            {
                switch ( this.type )
                {
                    case EnvType.Sea:
                        // Checking IsPlaying first means the fade-in is started once, instead of
                        // being restarted on every frame the flag is true.
                        if ( !SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying( SEPlayer.LoopChannel.kEnvironmentSea ) )
                        {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoopFadeIn( SEPlayer.LoopChannel.kEnvironmentSea, SEPlayer.Key.kEnvSea, fadeTime, fadeTime );
                        }
                        break;
                }
            }
            else
            {
                switch ( this.type )
                {
                    case EnvType.Sea:
                        if ( SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying( SEPlayer.LoopChannel.kEnvironmentSea ) )
                        {
                            SingletonMonoBehaviour<SEPlayer>.Instance.Stop( SEPlayer.LoopChannel.kEnvironmentSea, true, fadeTime );
                        }
                        break;

                }
            }
        }


        private void OnDestroy()
        {
            // Checking IsNullInstance first means Instance is only touched when an SEPlayer
            // exists.
            if ( SingletonMonoBehaviour<SEPlayer>.IsNullInstance )
            {
                return;
            }

            float fadeTime = 1f;

            // 停止.
            switch ( this.type )
            {
                case EnvType.Sea:
                    if ( SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying( SEPlayer.LoopChannel.kEnvironmentSea ) )
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.Stop( SEPlayer.LoopChannel.kEnvironmentSea, true, fadeTime );
                    }
                    break;
            }

            this.stayChild.Clear();
        }

    }
}

/* EOF */
