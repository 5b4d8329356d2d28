/*
 * Steps through every quest's task scenes in order, driving SceneSequencer. On Start it waits for
 * prefab instantiation, any scene load and the fade to finish, then loads the first quest's first
 * task's first scene. StartAllConversationScene resets the cursor and must run before
 * NextConversationScene, which advances it.
 */
using BRIMELIN.Localize;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// ストーリー会話全部再生するスクリプト。
	/// アニメーションのタイミング調整をするため。
	/// </summary>
	class StoryConversationAutoPlayer : SingletonMonoBehaviour<StoryConversationAutoPlayer>
	{
		/// <summary>
		/// Indexes into QuestRepository's list; NextConversationScene continues from wherever the
		/// last call left them.
		/// </summary>
		int questNo;
		int taskNo;
		int sceneNo;
		private System.Collections.IEnumerator Start()
		{
			while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
			{
				yield return null;
			}
			while (SingletonMonoBehaviour<SceneSequencer>.instance.IsLoading)
			{
				yield return null;
			}
			while (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
			{
				yield return null;
			}

			SceneList sceneList = StartAllConversationScene();
			SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
		}


		public SceneList StartAllConversationScene()
		{
			questNo = 0;
			taskNo = 0;
			sceneNo = 0;
			List<Quest> questList = SingletonMonoBehaviour<QuestRepository>.Instance.GetList();
			// Assumes the first quest, task and scene exist; an empty list throws
			// ArgumentOutOfRangeException.
			Quest quest = questList[questNo];
			QuestTask task = quest.list[taskNo];
			SceneList scene = task.scenes[sceneNo];
			return scene;
		}

		public SceneList NextConversationScene()
		{

			List<Quest> questList = SingletonMonoBehaviour<QuestRepository>.Instance.GetList();
			Quest quest = questList[questNo];
			QuestTask task = quest.list[taskNo];
			SceneList scene = null;
			// Tasks with no scenes are skipped. E.g. after the last scene of taskNo 1 in a quest
			// with three tasks, it moves to taskNo 2, sceneNo 0.
			while (scene == null)
			{
				++sceneNo;
				if (task.scenes.Count <= sceneNo)
				{
					sceneNo = 0;
					++taskNo;
					if (quest.list.Count <= taskNo)
					{
						taskNo = 0;
						++questNo;
						if (questList.Count <= questNo)
						{
							// Past the final quest it wraps to quest 0 and logs the play time.
							questNo = 0;
							Debug.Log("PlayTime " + GameTimer.Instance.PlayTime);
						}
						quest = questList[questNo];
					}
					task = quest.list[taskNo];
				}
				if (task.scenes.Count == 0)
				{
					continue;
				}
				scene = task.scenes[sceneNo];
			}


			return scene;
		}



	}
}
