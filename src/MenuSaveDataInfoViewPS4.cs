/*
 * Runs the PS4 load flow in place of a slot list: Start begins the load, and Update polls the load
 * thread each frame until it is no longer in process. A cancel or failure just closes this overlay
 * scene; a success turns the loaded file name into a file number, stores it as the save slot,
 * closes the scene and starts loading the game.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// セーブデータのロード選択表示PS4用
    /// </summary>
    public class MenuSaveDataInfoViewPS4 : MonoBehaviour
    {
        private void Start()
        {
            SingletonMonoBehaviour<GameLoadThread>.Instance.LoadStartPS4();
        }

        private void Update()
        {
            if (SingletonMonoBehaviour<GameLoadThread>.Instance.InProcess)
            {
                return;
            }

            if (SingletonMonoBehaviour<GameLoadThread>.Instance.Canceled ||
                !SingletonMonoBehaviour<GameLoadThread>.Instance.Success)
            {
                // Overlayフラグをリセット
                SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
                // The early return keeps a failed or cancelled load from reaching the file-number
                // lookup.
                SceneSequencer.RemoveScene(gameObject.scene.path);
                return;
            }

            // The file name reported by the load thread is mapped back to the slot number that the
            // rest of the game uses.
            var fileNo = GameSavedata.FileNameToFileNo(SingletonMonoBehaviour<GameLoadThread>.Instance.LoadedFileName);
            SingletonMonoBehaviour<GameSavedata>.Instance.SaveFileNo = fileNo;

            // Overlayフラグをリセット
            SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
            SceneSequencer.RemoveScene(gameObject.scene.path);
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartLoadGame();
        }
    }
}
