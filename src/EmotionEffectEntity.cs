/*
 * Manages the lifetime of a spawned emotion effect. Awake caches all child particle systems and
 * subscribes to the scene-destroyed event, and Start applies the loop flag. LateUpdate destroys
 * the object once the first particle system stops, and hides it while the referenced Npc has no
 * playing scene. Destruction by any route unsubscribes and runs every callback added through
 * AddDestroyCallback.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class EmotionEffectEntity : MonoBehaviour
    {
        private GameObject referenceObj;
        public GameObject ReferenceObj
        {
            get { return referenceObj; }
            set
            {
                referenceObj = value;
                // The Npc is looked up on the assigned object and stays null when there is none,
                // which turns off the visibility check in LateUpdate.
                npc = referenceObj.GetComponent<Npc>();
            }
        }

        private ParticleSystem[] particles;

        System.Action destroyCallback;
        public void AddDestroyCallback(System.Action callback)
        {
            // Callbacks accumulate and all run, in the order added, when the object is destroyed.
            destroyCallback += callback;
        }

        private bool loop = false;

        private Npc npc;

        /// <summary>
        /// Can be called right after AddComponent, since Awake has already cached the particles;
        /// Start applies the stored flag again.
        /// </summary>
        public void SetLoop(bool loop)
        {
            this.loop = loop;
            if (particles != null)
            {
                foreach (var ps in particles)
                {
                    var main = ps.main;
                    main.loop = loop;
                }
            }
        }

        /// <summary>
        /// Looping is turned off before stopping, so once the root system no longer reports
        /// playing, LateUpdate destroys the object.
        /// </summary>
        public void Stop()
        {
            SetLoop(false);

            if (particles != null)
            {
                foreach (var ps in particles)
                {
                    ps.Stop();
                }
            }
        }

        /// <summary>
        /// Stops the systems and removes their live particles, after which the root no longer plays
        /// and LateUpdate destroys the object.
        /// </summary>
        public void Clear()
        {
            if (particles != null)
            {
                foreach (var ps in particles)
                {
                    ps.Stop();
                    ps.Clear();
                }
            }
        }

        protected void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
            // Any scene teardown destroys the effect through OnDestroyedScenes.
            SceneSequencer.Instance.OnDestroyedScenes += OnDestroyedScenes;
        }

        protected void Start()
        {
            // loopフラグは生成後に設定するので実態がある処理はここで実行
            if (particles != null)
            {
                foreach (var ps in particles)
                {
                    var main = ps.main;
                    main.loop = loop;
                }
            }
        }

        protected void LateUpdate()
        {
            if (particles.IsNullOrEmpty()) { return; }

            // The first system found, this object's own when it has one, decides the effect's
            // lifetime.
            var root = particles[0];

            // Playmaker側でImmediateSentするとデリゲート呼び出しだけは強制的に動くので
            // EmotionEffectEntity自体が生きながらえた際は
            // ここで消しておく必要がある
            if (!root.isPlaying)
            {
                Destroy(gameObject);
                return;
            }

            // お見合い中はEffectを非表示
            if (npc)
            {
                bool existScene = npc.ExistPlayingScene;
                // Renderers are toggled only when the state differs, not every frame.
                foreach (var ps in particles)
                {
                    var psRenderer = ps.GetComponent<ParticleSystemRenderer>();
                    if (psRenderer && psRenderer.enabled != existScene)
                    {
                        psRenderer.enabled = existScene;
                    }
                }
            }
        }

        protected void OnDestroy()
        {
            // Unsubscribes only when CheckInstance reports a sequencer; otherwise Instance is not
            // touched.
            if (SceneSequencer.CheckInstance)
            {
                SceneSequencer.Instance.OnDestroyedScenes -= OnDestroyedScenes;
            }

            if (destroyCallback != null)
            {
                destroyCallback();
            }
        }

        private void OnDestroyedScenes()
        {
            Destroy(gameObject);
        }
    }
}
