/*
 * Sends its quest trigger once each time the point becomes active, and starts a scene change if
 * the quest executor returns a scene.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionQuestTrigger : FieldAction
	{

		[SerializeField]
		QuestTask.TriggrType triggerType;

		bool actived = false;

		//==========================================================================================
		void Update()
		{
			if (IsActive && !actived)
			{
				actived = true;
				// ここでトリガーを送出する
				SceneList changeScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnTrigger(triggerType);
				// もしトリガーを送ったことでシーン遷移が起こった場合
				if (changeScene != null)
				{
					SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(changeScene);
				}
			}
			else if (!IsActive)
			{
				// Re-arms the trigger, so leaving and re-entering the point fires it again.
				actived = false;
			}
		}
	}
}
