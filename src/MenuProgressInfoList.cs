/*
 * Data asset grouping a first and last quest task with an ordered list of MenuProgressInfo
 * entries, all exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class MenuProgressInfoList : ScriptableObject
	{
		[SerializeField]
		private QuestTask firstTask;

		[SerializeField]
		private QuestTask lastTask;

		[SerializeField]
		private List<MenuProgressInfo> progressList;

		public QuestTask FirstTask => firstTask;

		public QuestTask LastTask => lastTask;

		public List<MenuProgressInfo> ProgressList => progressList;
	}
}
