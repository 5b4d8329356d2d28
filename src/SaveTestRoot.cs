/*
 * Only a time stamp goes into the summary, and saving and loading are handed straight to
 * SaveTestConditionRepository.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// セーブのテスト(SaveThread)用のセーブデータの起点
	/// SaveTestConditionRepositoryの内容をそのまま保存・復元する。
	/// </summary>
	public class SaveTestRoot : SingletonMonoBehaviour<SaveTestRoot>, ISavedataSerializer
	{
		public string MakeSummary()
		{
			SavedataSummary summary = new SavedataSummary();
			// Local time as DateTime ticks, counted in 100-nanosecond steps.
			summary.saveTime = DateTime.Now.Ticks;
			return JsonUtility.ToJson(summary);
		}

		public Savedata OnSave()
		{
			return SingletonMonoBehaviour<SaveTestConditionRepository>.Instance.OnSave();
		}

		public void OnLoad(Savedata ld)
		{
			SingletonMonoBehaviour<SaveTestConditionRepository>.Instance.OnLoad(ld);
		}

		public Type GetSavedataType()
		{
			return typeof(SaveTestConditionRepositorySavedata);
		}
	}
}
