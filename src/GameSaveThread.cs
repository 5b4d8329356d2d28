/*
 * Saves the game in two phases. StartSave serializes GameSavedata and its summary to JSON on the
 * main thread, signals SavefileWriter that a write has started and queues DoGameSave on
 * BackgroundWorkThread. The worker packs a SUMM chunk and a GAME chunk into memory and writes the
 * bytes through SavefileWriter in one call. Update, on the main thread, pumps SavefileService
 * every frame, and once finished is set it ends the write notification, logs or shows a localized
 * error popup and clears InProcess.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
    public class GameSaveThread : SingletonMonoBehaviour<GameSaveThread>
    {
        [SerializeField] LocalizedTextReference saveErrorMessage;
        [SerializeField] LocalizedTextReference newTitleText;		// 新規データセーブ時のタイトル用
        [SerializeField] LocalizedTextReference playTimeCaptionText;	// プレイ時間表記
        [SerializeField] LocalizedTextReference subTitleText;			// セーブタイトル表記

        bool inProcess = false;
        /// <summary>
        /// Set by DoGameSave on the worker thread and polled by Update.
        /// </summary>
        bool finished = false;
        string gameDataJson;
        string summaryJson;
        string saveFileName;
        bool success;
        string errorMessage;
        bool canceled;
        string savedFileName;

        /// <summary>
        /// Built together with the game JSON in StartSave and written as its own SUMM chunk.
        /// </summary>
        SavedataSummary summary;

        public bool InProcess
        {
            get { return this.inProcess; }
        }

        public bool Canceled { get { return canceled; } }

        /// <summary>
        /// Outcome of the latest save; it is meaningful once InProcess is false and is not reset
        /// when a new save starts.
        /// </summary>
        public bool Success { get { return success; } }

        public string SavedFileName { get { return savedFileName; } }

        /// <summary>
        /// セーブ
        /// </summary>
        public void StartSave()
        {
            StartSave(GameSavedata.Instance.GetCurrentSaveFileName());
        }

        public void StartSave(string fileName)
        {
            // A save already running wins; this request is dropped, not queued.
            if (this.inProcess)
            {
                return;
            }

            Debug.Log("StartGameSave: " + fileName);

            SavefileService.Initialize();

            //=== メモリ内データセットアップ
            this.saveFileName = fileName;
            // Both JSON strings are built here, before the worker starts, so the worker only
            // encodes and writes them and never reads GameSavedata.
            this.gameDataJson = Savedata.ToJson(GameSavedata.Instance);
            this.summary = GameSavedata.Instance.MakeSummary();
            this.summaryJson = JsonUtility.ToJson(this.summary);

            // Paired with NotificationWriteEnd in Update, which runs once the worker reports
            // finished.
            SavefileWriter.NotificationWriteStart();
            this.canceled = false;
            this.inProcess = true;
            this.finished = false;
            if (Application.platform == RuntimePlatform.PS4)
            {
                StartNewSavePS4();
            }
            else
            {
                BackgroundWorkThread.instance.AddTask(ThreadCallback, this);
            }
        }

        protected void Start()
        {

        }

        protected void Update()
        {
            // Runs every frame, whether or not a save is in progress.
            SavefileService.Update();

            if (!this.inProcess)
            {
                return;
            }

            if (this.finished)
            {
                // Called on both success and failure, closing the NotificationWriteStart from
                // StartSave.
                SavefileWriter.NotificationWriteEnd();

                if (this.success)
                {
                    Debug.Log(string.Format("GameSaved. {0}", this.saveFileName));
                }
                else
                {
                    Debug.Log(string.Format("GameSave Faild. {0} {1}", this.saveFileName, this.errorMessage));

                    string message = LocalizedTextRepository.Find(this.saveErrorMessage);
                    SingletonMonoBehaviour<DialogueManager>.Instance.CreateErrorMsgPopup(message, Vector3.zero, DialogueCallback, DialogueManager.Timing.NoWait);
                }

                // Releases the JSON copies; the next StartSave rebuilds them.
                this.gameDataJson = string.Empty;
                this.summaryJson = string.Empty;
                this.inProcess = false;
                if (Application.platform == RuntimePlatform.PS4)
                {
                    // PUSH通知で返した
                }
            }
        }

        void DialogueCallback(int index)
        {

        }

        void OnDestroy()
        {

        }

        /// <summary>
        /// Writes two chunks in fixed order: SUMM holds the summary JSON, encrypted with no hash,
        /// and GAME holds the game JSON, compressed with an MD5 hash. GameLoadThread reads GAME
        /// back by its tag. Disposing the BinaryWriter also closes the MemoryStream; DoGameSave
        /// still calls ToArray afterwards, which MemoryStream allows on a closed stream.
        /// </summary>
        void WriteSaveDataToMemoryStream(MemoryStream stream)
        {
            byte[] gameBuffer = Encoding.UTF8.GetBytes(this.gameDataJson);
            byte[] summaryBuffer = Encoding.UTF8.GetBytes(this.summaryJson);

            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8))
            {
                DataChunk.WriteChunk(writer, "SUMM", 0, summaryBuffer, DataChunk.Option.Encrypt, DataChunk.HashType.None);
                DataChunk.WriteChunk(writer, "GAME", 0, gameBuffer, DataChunk.Option.Compress, DataChunk.HashType.MD5);
            }
        }

        /// <summary>
        /// Worker-thread body: builds the whole file image in memory, then hands the byte array to
        /// SavefileWriter in one call. Exceptions are caught and recorded as failure with their
        /// message.
        /// </summary>
        void DoGameSave()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    WriteSaveDataToMemoryStream(stream);
                    SavefileWriter.Write(this.saveFileName, stream.ToArray());
                    this.savedFileName = this.saveFileName;
                    this.success = true;
                }
            }
            catch (Exception e)
            {
                this.errorMessage = e.Message;
                this.success = false;
                this.finished = true;
            }
            // On PS4 the success path returns here without setting finished; a failure has already
            // set it in the catch block.
            if (Application.platform == RuntimePlatform.PS4)
            {
                return;
            }
            this.finished = true;
        }

        /// <summary>
        /// Static entry point for BackgroundWorkThread; the instance travels in as the task
        /// argument.
        /// </summary>
        static void ThreadCallback(System.Object arg)
        {
            var sender = arg as GameSaveThread;
            sender.DoGameSave();
        }

        /// <summary>
        /// Calls to this method are compiled in only when the UNITY_PS4 symbol is defined; in other
        /// builds the call in StartSave disappears.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_PS4")]
        public void StartNewSavePS4()
        {
            if (Application.platform == RuntimePlatform.PS4)
            {
                StartSave(string.Empty);
            }
            else
            {
                // Off PS4 the target is a fixed file name.
                StartSave("Save0001.dat");
            }
        }
    }
}
