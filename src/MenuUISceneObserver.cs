/*
 * Watches for one scene path being unloaded through SceneSequencer's static event. When that
 * happens, it clears IsSceneActive and calls the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    public class MenuUISceneObserver
    {
        private bool isSceneActive;
        private Action unloadedCallback;
        private string scenePath = string.Empty;

        public MenuUISceneObserver(
            string scenePath, Action callback = null)
        {
            // Starts false; only callers set it true, through IsSceneActive.
            this.isSceneActive = false;
            this.scenePath = scenePath;
            this.unloadedCallback = callback;

            // Subscribing to a static event keeps this object reachable and reacting until
            // EndObserve removes the handler.
            SceneSequencer.OnSceneUnloaded += this.OnSceneUnloaded;
        }

        public bool IsSceneActive
        {
            get
            {
                return this.isSceneActive;
            }
            set
            {
                this.isSceneActive = value;
            }
        }

        public void EndObserve()
        {
            SceneSequencer.OnSceneUnloaded -= this.OnSceneUnloaded;
        }

        private void OnSceneUnloaded(Scene scene)
        {
            // Scenes are matched by path, so other unloads leave the state alone.
            if (scene.path == this.scenePath)
            {
                this.isSceneActive = false;
                if (this.unloadedCallback != null)
                {
                    this.unloadedCallback();
                }
            }
        }
    }
}
