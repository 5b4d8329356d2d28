/*
 * Shows help-tip dialogs. Entering the cafe or field daily scene, or another trigger, looks up a
 * tip matching the trigger and main-quest progress. OnTriggerGeneric shows a given condition
 * unless it was already shown. Each shown tip is marked displayed and registered. Closing one
 * looks for a follow-up keyed by the closed tip's text ID and shows it without waiting. When no
 * follow-up exists, OnTipsClosed is raised.
 */
using System;

using UnityEngine;

namespace BRIMELIN
{
	public class HelpTipsManager : SingletonMonoBehaviour<HelpTipsManager>
	{
		public static Action OnTipsClosed;

		/// <summary>
		/// シーンステップからのコールバック（HelpTipsAreaとは干渉しない）
		/// </summary>
		/// <param name="sceneList"></param>
		public void OnExitScene(SceneList sceneList)
		{
			if (sceneList == SingletonMonoBehaviour<SceneSequencer>.Instance.cafeDailyScene)
			{
				OnTrigger(HelpTips.TriggerType.IntoCafe, DialogueManager.Timing.OnFadeInFinished);
			}
			else if (sceneList == SingletonMonoBehaviour<SceneSequencer>.Instance.fieldDailyScene)
			{
				OnTrigger(HelpTips.TriggerType.IntoField, DialogueManager.Timing.OnFadeInFinished);
			}
		}

		public void OnTrigger(HelpTips.TriggerType triggerType, DialogueManager.Timing timing)
		{
			int questMain = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;
			HelpTipsCondition matchTips = SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance.FindMatchTips(triggerType, questMain);
			if (matchTips == null)
			{
				return;
			}

			InstantiateTips(matchTips, timing);
		}

		public void OnTriggerGeneric(HelpTipsCondition condition, DialogueManager.Timing timing)
		{
			// Returns for a condition already shown, so it is not displayed twice.
			if (condition.IsDisplayed)
			{
				return;
			}

			InstantiateTips(condition, timing);
		}

		private void InstantiateTips(HelpTipsCondition matchTips, DialogueManager.Timing timing)
		{
			Action<int> yesNoCloseCallback = delegate (int value)
			{
				// The dialog result is ignored; closing always checks for a follow-up tip.
				OnTriggerTipsClosed(matchTips.Tips, DialogueManager.Timing.ForceNoWait);
			};
			CreateTips(matchTips, timing, yesNoCloseCallback);
		}

		/// <summary>
		/// ウィンドウが閉じられたらコールバックされる
		/// </summary>
		/// <param name="timing"></param>
		private void OnTriggerTipsClosed(HelpTips closedTips, DialogueManager.Timing timing)
		{
			int questMain = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

			string id = closedTips.localizedName.TextID;
			HelpTipsCondition matchTips = SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance.FindMatchTipsOnClosed(id, questMain);
			if (matchTips == null)
			{
				// Raised only when a chain of tips ends with no follow-up.
				if (OnTipsClosed != null)
				{ 
					OnTipsClosed();
				}
				return;
			}

			InstantiateTips(matchTips, timing);
		}

		private void CreateTips(HelpTipsCondition condition, DialogueManager.Timing timing, Action<int> callback)
		{
			// The condition is marked before the dialog opens, so OnTriggerGeneric will not show
			// it again.
			condition.IsDisplayed = true;
			SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance.RegisterDisplayedTips(condition);

			HelpTips tips = condition.Tips;
			string label = tips.localizedName.TextID;

			SingletonMonoBehaviour<DialogueManager>.Instance.CreateTipsDialog(label, callback, timing);
		}
	}
}
