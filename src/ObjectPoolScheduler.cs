/*
 * Calls ObjectPoolManager.Cleanup when every scene name recorded at the sequencer's last
 * destroyed-scenes event has since been reported unloaded. Start subscribes to the static
 * scene-unloaded event and to the singleton sequencer's destroyed-scenes event, and OnDestroy
 * removes both handlers. The two handlers share a map from scene name to an unloaded flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    public class ObjectPoolScheduler : MonoBehaviour
    {
        Dictionary<string, bool> sceneUnloadedList = new Dictionary<string, bool>();

        private void Start()
        {
            SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
            SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes += OnDestroyedScenes;
        }

        private void OnDestroy()
        {
            SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
            // Unsubscribing from the instance is skipped when the sequencer singleton reports it
            // has no instance.
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes -= OnDestroyedScenes;
            }
        }

        void OnSceneUnloaded(Scene scene)
        {
            // Before any destroyed-scenes event the map is empty, so unloads are ignored.
            if (sceneUnloadedList.Count == 0)
            {
                return;
            }

            if (sceneUnloadedList.ContainsKey(scene.name))
            {
                sceneUnloadedList[scene.name] = true;

                // Cleanup needs every tracked flag true: with A and B tracked, unloading A alone
                // leaves B false.
                bool flag = true;
                foreach (var isUnload in sceneUnloadedList.Values)
                {
                    if (!isUnload)
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    Debug.LogFormat("ObjectPoolManager.Cleanup");
                    ObjectPoolManager.Cleanup();
                }
            }
        }

        void OnDestroyedScenes()
        {
            // Each event replaces the tracked set with the current scene names, all marked not yet
            // unloaded.
            sceneUnloadedList.Clear();
            var list = SingletonMonoBehaviour<SceneSequencer>.Instance.CurrentSceneNames;

            for (int i = 0; i < list.Count; i++)
            {
                sceneUnloadedList.Add(list[i], false);
            }
        }
    }
}
