/*
 * On the action button, asks QuestExecuter whether quest progress redirects this exit. It then
 * uses either the returned scene or the configured one. When the configured target is the daily
 * cafe scene, the player's carried food is stored first. Then it plays the door sound, hands the
 * relocator name to SceneSequencer, starts the scene change and notifies the help tips.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionSceneExit : FieldAction
	{

		[SerializeField]
		private SceneList nextScene;

		[SerializeField]
		private string relocatorName = string.Empty;

		public SceneList NextScene { get { return nextScene; } }
		public string RelocatorName { get { return relocatorName; } }

		//==========================================================================================
		void Update()
		{
			if (!IsActive)
			{
				return;
			}
			// アクションキー検知
			if (InputHelper.GetButtonDown(InputAlias.Action))
			{
				// クエストの進行をチェックして、場合によっては次のシーンのパスが変更される
				SceneList questScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnEixtScene(nextScene);
				var scene = (questScene != null) ? questScene : nextScene;

				// Compares the configured scene, not the redirected one, so the cafe store runs
				// even when a quest sends the player elsewhere.
				if (nextScene == SingletonMonoBehaviour<SceneSequencer>.Instance.cafeDailyScene)
				{
					// If the quest changed the scene, the store dialogue waits until the event
					// scene finishes; otherwise it shows at once.
					var timing = (scene != nextScene) ? DialogueManager.Timing.OnEventSceneFinished : DialogueManager.Timing.NoWait;
					OnEnterCafe(timing);
				}
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeDoorOpen);
				// Assigned before the scene change starts.
				SingletonMonoBehaviour<SceneSequencer>.Instance.RelocatorName = relocatorName;
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(scene);
				SingletonMonoBehaviour<HelpTipsManager>.Instance.OnExitScene(scene);

				// 対象の方向を見る
				var player = GameObject.FindGameObjectWithTag("Player");
				Utility.LookAtXY(player.transform, transform);
			}
		}

		//==========================================================================================
		void OnEnterCafe(DialogueManager.Timing timing)
		{
			// The food is stored only when CheckPlayerItem returns true.
			if (SingletonMonoBehaviour<StockFoodManager>.Instance.CheckPlayerItem())
			{
				SingletonMonoBehaviour<StockFoodManager>.Instance.Store(timing);
			}
		}
	}
}
