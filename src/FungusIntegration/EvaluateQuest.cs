/*
 * Asks QuestExecuter to evaluate quests for the chosen trigger type and writes the outcome into
 * two Fungus variables. One is a boolean for whether a scene list came back, and the other holds
 * the scene list itself, so later commands can branch on the flag and use the list.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Cafe",
                 "EvaluateQuest",
                 "クエスト開始の評価を行う")]
    public class EvaluateQuest : Command
    {
        [SerializeField]
        private BooleanData result;

        [SerializeField]
        private SceneListData resultSceneList;

        /// <summary>
        /// Defaults to PlayerSleep, so an unchanged command evaluates the sleep trigger.
        /// </summary>
        [SerializeField]
        private QuestTask.TriggrType triggerType = QuestTask.TriggrType.PlayerSleep;

        public override void OnEnter()
        {
            SceneList sceneList =  QuestExecuter.Instance.OnTrigger(triggerType);

            // A null result also clears the list variable, so a list from an earlier evaluation is
            // not left behind alongside a false flag.
            if(sceneList == null)
            {
                result.Value = false;
                resultSceneList.Value = null;
            }
            else
            {
                result.Value = true;
                resultSceneList.Value = sceneList;
            }
            Continue();
        }

        public override string GetSummary()
        {
            if (result.booleanRef == null)
            {
                return "Error: resultの指定がありません。";
            }

            if (resultSceneList.sceneListRef == null)
            {
                return "Error: sceneListRef の指定がありません。";
            }

            return triggerType.ToString();
        }
    }
}
