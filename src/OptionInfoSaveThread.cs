/*
 * StartSave builds the JSON on the main thread and queues DoSave on BackgroundWorkThread, which
 * writes it as an OPTN chunk with an MD5 hash and then sets finished. Update, on the main thread,
 * logs the result and clears inProcess so another save can start.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// オプション(OptionInfo、キーバインド含む)をゲームのセーブとは別のファイルに保存する
	/// 起動時(Start)に保存済みのオプションを読み込んで適用し、無ければ初回起動の設定にする。
	/// </summary>
	public class OptionInfoSaveThread : SingletonMonoBehaviour<OptionInfoSaveThread>
	{
		public const string OptionFileName = "Option.bin";
		private const string ChunkName = "OPTN";

		/// <summary>
		/// DoSave on the worker writes success and errorMessage first and finished last, and Update
		/// reads them only once finished is true. inProcess is changed only by StartSave and
		/// Update.
		/// </summary>
		bool inProcess = false;
		bool finished = false;
		bool success;
		string optionJson;
		string errorMessage;

		public bool InProcess
		{
			get { return this.inProcess; }
		}

		/// <summary>
		/// 現在のオプションを保存する
		/// </summary>
		public void StartSave()
		{
			// A call made during a save is dropped, not queued, so changes made meanwhile need
			// another StartSave once InProcess is false.
			if (this.inProcess)
			{
				return;
			}

			SavefileService.Initialize();

			// 言語はLocaleRepositoryが持っている現在のものを保存する
			OptionInfo optionInfo = SingletonMonoBehaviour<OptionInfo>.Instance;
			optionInfo.Language = LocaleRepository.Language;
			// The JSON is made here, before the task is queued, so DoSave touches only this string
			// and never OptionInfo.
			this.optionJson = JsonUtility.ToJson(optionInfo.MakeSavedata());

			this.inProcess = true;
			// finished is reset before AddTask, so Update cannot report the previous save's result
			// as this one's.
			this.finished = false;
			SingletonMonoBehaviour<BackgroundWorkThread>.Instance.AddTask(ThreadCallback, this);
		}

		protected void Start()
		{
			StartCoroutine(LoadOptionAfterStart());
		}

		// キーバインド等の初期化(各Start)が済んでから読み込んだ設定で上書きする
		private IEnumerator LoadOptionAfterStart()
		{
			yield return null;
			LoadOption();
		}

		protected void Update()
		{
			if (!this.inProcess || !this.finished)
			{
				return;
			}

			if (this.success)
			{
				Debug.Log("OptionSaved.");
			}
			else
			{
				Debug.LogError("OptionSave Faild. " + this.errorMessage);
			}
			this.optionJson = string.Empty;
			this.inProcess = false;
		}

		/// <summary>
		/// 保存済みのオプションを読み込んで適用する
		/// </summary>
		private void LoadOption()
		{
			OptionInfo optionInfo = SingletonMonoBehaviour<OptionInfo>.Instance;
			if (optionInfo == null)
			{
				return;
			}

			bool playersReady = !SingletonMonoBehaviour<BGMPlayer>.IsNullInstance && !SingletonMonoBehaviour<SEPlayer>.IsNullInstance;
			SavefileService.Initialize();
			// With no file yet, defaults and first-start setup are used, and the volume, quality
			// and language steps below are skipped.
			if (!SavefileService.Exists(OptionFileName))
			{
				optionInfo.SetDefault(playersReady);
				optionInfo.FirstStart();
				return;
			}

			try
			{
				byte[] buffer = SavefileReader.Read(OptionFileName);
				using (MemoryStream stream = new MemoryStream(buffer))
				using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
				{
					DataChunk.ReadResult chunk = DataChunk.Read(reader, ChunkName);
					// Only the first chunk.size bytes of chunk.data hold the JSON.
					optionInfo.LoadFromJson(Encoding.UTF8.GetString(chunk.data, 0, chunk.size));
				}
			}
			catch (Exception e)
			{
				// Any read, chunk or parse failure falls back to FirstStart without SetDefault,
				// and the apply steps below are skipped.
				Debug.LogError("OptionLoad Faild. " + e.Message);
				optionInfo.FirstStart();
				return;
			}

			if (playersReady)
			{
				optionInfo.SetBGMVolume(optionInfo.BGMVolume);
				optionInfo.SetSEVolume(optionInfo.SEVolume);
			}
			QualitySettingHelper.ApplyQalityLevel();
			if (!string.IsNullOrEmpty(optionInfo.Language))
			{
				LocaleRepository.ChangeLanguage(optionInfo.Language);
			}
		}

		void DoSave()
		{
			try
			{
				using (MemoryStream stream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
					{
						DataChunk.WriteChunk(writer, ChunkName, 0, Encoding.UTF8.GetBytes(this.optionJson), DataChunk.Option.None, DataChunk.HashType.MD5);
					}
					SavefileWriter.Write(OptionFileName, stream.ToArray());
				}
				this.success = true;
			}
			catch (Exception e)
			{
				this.errorMessage = e.Message;
				this.success = false;
			}
			this.finished = true;
		}

		static void ThreadCallback(System.Object arg)
		{
			var sender = arg as OptionInfoSaveThread;
			sender.DoSave();
		}
	}
}
