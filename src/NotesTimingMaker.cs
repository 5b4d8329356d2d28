/*
 * Records a chart while music plays. On each frame that the AudioSource is playing, every newly
 * pressed arrow key adds one line holding the key's integer KeyCode value and the clip time in
 * seconds, separated by a comma. WriteNotesTiming saves the collected lines through CSVWriter
 * under fileName and clears them for the next take.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class NotesTimingMaker : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private string fileName;

        private List<string> notes = new List<string>();

        /// <summary>
        /// こちらが押した順序と同じだったときの成否をわかりやすく。
        /// 例)
        /// 上、正解
        /// 下、->なら不正解、←なら正解
        /// 右、->なら正解、←なら不正解
        /// 左、正解
        /// </summary>
        private readonly KeyCode[] enableKey =
            {
            KeyCode.UpArrow,
            KeyCode.RightArrow,
            KeyCode.DownArrow,
            KeyCode.LeftArrow
        };

        public void WriteNotesTiming()
        {
            CSVWriter.WriteCSV(fileName, notes.ToArray());
            notes.Clear();
        }

        void Update()
        {
            // Key presses while the audio is stopped or paused are not recorded.
            if (!audioSource.isPlaying)
            {
                return;
            }

            CheckKeyCode();
        }

        private void CheckKeyCode()
        {
            // Several arrows pressed in one frame each add a line, in the array's order, with the
            // same time.
            foreach (var key in enableKey)
            {
                if (Input.GetKeyDown(key))
                {
                    AddNotesTiming(key);
                }
            }
        }

        private void AddNotesTiming(KeyCode key)
        {
            int k = (int)key;
            float time = audioSource.time;

            string note = k + "," + time.ToString(System.Globalization.CultureInfo.InvariantCulture);

            notes.Add(note);
        }
    }
}
