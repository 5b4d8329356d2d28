/*
 * Sends the player into a separate gallery scene and brings them back when it closes. Pressing
 * Action while active and idle disables player control, adds the gallery scene and marks the
 * action running. Every scene-unload event is checked: unloads while GallerySceneManager reports
 * gallery mode are ignored, and an unload of the configured gallery scene path restores control
 * and clears IsRunning. The scene-unload handler is attached in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    /// <summary> ギャラリーモードへ移行するアクション. </summary>
    /// <remarks>
    /// ギャラリーモードに移行し、終了した時点で復帰する。
    /// </remarks>
    public class FieldActionGallery : FieldAction
    {
        [SerializeField, Scene]
        private string galleryScenePath = string.Empty;

        private void Start()
        {
            // シーン読み込みタイミング取得用.
            SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
        }

        private void Update()
        {
            if (!IsActive) { return; }
            if (IsRunning) { return; }

            if (InputHelper.GetButtonDown(InputAlias.Action))
            {
                FieldActionStart();
            }
        }

        private void OnDestroy()
        {
            SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
        }

        /// <summary>
        /// ギャラリーシーンへ遷移する.
        /// </summary>
        private void FieldActionStart()
        {
            PlayerController.ActiveInstance.IsEnableControll = false;
            SceneSequencer.AddScene(galleryScenePath);
            IsRunning = true;
        }

        /// <summary>
        /// ギャラリーシーンが終了時.
        /// </summary>
        private void FieldActionEnd()
        {
            PlayerController.ActiveInstance.IsEnableControll = true;
            IsRunning = false;
        }

        /// <summary>
        /// シーンアンロード.
        /// </summary>
        /// <param name="scene">シーン.</param>
        private void OnSceneUnloaded(Scene scene)
        {
            if (SingletonMonoBehaviour<GallerySceneManager>.Instance.IsGalleryMode)
            {
                // ギャラリーモードでのシーンアンロードの場合はギャラリーシーン終了とみなさない.
                return;
            }
            // Matched by scene path, so galleryScenePath must hold the same form of path that
            // Scene.path reports.
            if (scene.path == galleryScenePath)
            {
                FieldActionEnd();
            }
        }
	}
}
