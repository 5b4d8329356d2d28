/*
 * Loads a game save file in two phases. LoadStart resets the shared state and queues DoLoadGame on
 * BackgroundWorkThread, or calls LoadPS4 on PS4. The worker reads the file bytes, takes the chunk
 * tagged GAME and decodes it as UTF-8 JSON into a LoadedData record, then raises the finished
 * flag. Update polls that flag on the main thread, applies the JSON to GameSavedata, shows a
 * localized error popup on failure and finally clears InProcess. Callers check InProcess, then
 * Success and LoadedFileName.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
    public class GameLoadThread : SingletonMonoBehaviour<GameLoadThread>
    {
        /// <summary>
        /// Result record written by the worker in DoLoadGame and read by Update on the main thread;
        /// each LoadStart creates a new one.
        /// </summary>
        class LoadedData
        {
            public string fileName;
            public string json;
            public bool success;
            public string errorMessage;
        }

        [SerializeField] LocalizedTextReference loadErrorMessage;

        /// <summary>
        /// True from LoadStart until Update has handled the result; while it is true, any new
        /// LoadStart is ignored.
        /// </summary>
        bool inProcess = false;
        /// <summary>
        /// Volatile because the worker sets it while Update polls it; it is written last in
        /// DoLoadGame, so the loadedData fields are in place before Update sees true.
        /// </summary>
        volatile bool finished = false;
        string saveFileDirectory;
        string fileName;
        LoadedData loadedData;
        bool destroy;
        string errorMessage;
        bool addCallbacks;
        bool canceled;
        string loadedFileName;

        public bool InProcess
        {
            get { return this.inProcess; }
        }

        public bool Success
        {
            // loadedData is null until LoadStart has run once, and success only holds its final
            // value after InProcess turns false, because Update can still turn a read success into
            // a failure.
            get { return this.loadedData.success; }
        }

        public bool Canceled { get { return canceled; } }

        /// <summary>
        /// ロード(PS4用)
        /// </summary>
        public void LoadStartPS4()
        {
            LoadStart(string.Empty);
        }

        /// <summary>
        /// ロード
        /// </summary>
        public void LoadStart()
        {
            // Loads whichever file GameSavedata reports as current.
            LoadStart(SingletonMonoBehaviour<GameSavedata>.Instance.GetCurrentSaveFileName());
        }
        public string LoadedFileName { get { return loadedFileName; } }

        public void LoadStart(string fileName)
        {
            // A second request while loading is dropped, not queued.
            if (this.inProcess)
            {
                return;
            }

            Debug.Log("StartLoadSave: " + fileName);

            SavefileService.Initialize();

            // Must exist before the task is queued, because the worker writes straight into it.
            this.loadedData = new LoadedData();
            this.fileName = fileName;

            this.inProcess = true;
            this.finished = false;
            this.canceled = false;

            // Off PS4 the file is read on the background worker; on PS4 control passes to LoadPS4.
            if (Application.platform == RuntimePlatform.PS4)
            {
                LoadPS4();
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
            if (!this.inProcess)
            {
                return;
            }

            if (this.finished)
            {
                if (this.loadedData.success)
                {
                    try
                    {
                        // Parsing can still throw after a good read, so the error is folded back
                        // into the same record and reported like a read failure.
                        GameSavedata.Instance.LoadFromJson(this.loadedData.json);
                        this.loadedFileName = this.loadedData.fileName;
                    }
                    catch (Exception e)
                    {
                        this.loadedData.errorMessage = e.Message;
                        this.loadedData.success = false;
                    }
                }

                // A canceled load is still unsuccessful but shows no dialogue.
                if (!this.loadedData.success && !canceled)
                {
                    Debug.LogError("GameDataLoadError  " + this.loadedData.fileName + " " + this.loadedData.errorMessage);


                    string message = LocalizedTextRepository.Find(this.loadErrorMessage);
                    SingletonMonoBehaviour<DialogueManager>.Instance.CreateErrorMsgPopup(message, Vector3.zero, DialogueCallback, DialogueManager.Timing.NoWait);
                }

                // Drops the JSON text once it has been applied.
                this.loadedData.json = string.Empty;

                if (Application.platform == RuntimePlatform.PS4)
                {
                    RemoveCallbackPS4();
                }

                // Cleared last, so Success and LoadedFileName are settled by the time callers see
                // InProcess false.
                this.inProcess = false;
            }
        }

        void DialogueCallback(int index)
        {

        }

        void OnDestroy()
        {

        }

        /// <summary>
        /// Worker-thread body: reads the whole file, takes the GAME chunk and decodes only its
        /// first entry.size bytes as UTF-8. Any exception becomes a failed result carrying its
        /// message. Nothing here touches GameSavedata; Update applies the data.
        /// </summary>
        void DoLoadGame()
        {
            try
            {
                this.loadedData.fileName = this.fileName;

                byte[] buffer = SavefileReader.Read(this.fileName);

                using (MemoryStream stream = new MemoryStream(buffer))
                using (var reader = new BinaryReader(stream, Encoding.UTF8))
                {
                    var entry = DataChunk.Read(reader, "GAME");
                    this.loadedData.json = Encoding.UTF8.GetString(entry.data, 0, entry.size);
                    this.loadedData.success = true;
                    this.loadedData.errorMessage = string.Empty;
                }
            }
            catch (Exception e)
            {
                this.loadedData.json = string.Empty;
                this.loadedData.success = false;
                this.loadedData.errorMessage = e.Message;
            }

            // Set on both success and failure paths, after every other field, so Update never
            // reads a half-written result.
            this.finished = true;
        }

        /// <summary>
        /// Static entry point for BackgroundWorkThread; the instance travels in as the task
        /// argument.
        /// </summary>
        static void ThreadCallback(System.Object arg)
        {
            var sender = arg as GameLoadThread;
            sender.DoLoadGame();
        }

        public void LoadPS4()
        {
        }

        public void RemoveCallbackPS4()
        {
        }
    }
}
