/*
 * Runs one story conversation scene. Awake flags the scene as an event scene. Start hides the
 * player and the dragons, sets the weather, starts non-playable BGM loads for the PlayBGM commands
 * under this object, and subscribes to the static finish event. Update waits for scene loading,
 * prefab setup and those BGM loads, then starts the conversation once, and after that only polls
 * the debug stop keys. When a conversation finishes, the sun-time sync is restored and a next
 * scene is chosen from gallery mode, debug autoplay, nextScene, the quest result or the cafe daily
 * scene, in that order.
 */
using UnityEngine;

using System.Collections.Generic;

namespace BRIMELIN
{
	/// <summary>
	/// 指定されたConversationを開始する。
	/// </summary>
	public class ConversationStarter : MonoBehaviour
	{
		public GameObject			speaker;			//!< 話す人
		public Conversation			conversation;		//!< 開始したいConversation
		public SceneList			nextScene;			//!< Conversation終了後、遷移するシーン
		public WeatherType			weather = WeatherType.Sunny;	//!< 会話用に天気を変更
		[ReadOnly]
		public bool					changeWeather;		//!< 見た目だけの状態表示
		public GameTime				sunPosition = new GameTime(new System.TimeSpan(10, 0, 0));	//!< 会話用に時間を変更
		public bool					changeSunPosition;	//!< 会話用に時間を変更
		public bool					disableStartFadeIn;	//!< シーン開始フェードを無効化

		public CafeExterior			cafeExterior;		//!< カフェ外観が変更されている場合はPrefabを指定
		#region Private
		/// <summary>
		/// Holds the GameTimer sync flag from before the conversation, so ConversationOnFinished
		/// can put it back when changeSunPosition is set.
		/// </summary>
		private bool			syncSunPositionGameTimeStash;	//!< ゲーム内時刻の同期有効フラグ（退避用）
		/// <summary>
		/// Set once; after that, Update stops gating the start and only checks for the debug stop.
		/// </summary>
		private bool			started;						//!< Conversation開始済み？
		private Fungus.Flowchart[] flowcharts;					//!< フローチャート
		private List<AssetBundleReference> nonplayableBGMAssetBundles;	//!< Fungus BGM再生用（Nonplayable）
		#endregion

		private void Awake()
		{
			// 会話シーンでは入店演出を行わないようにする
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene = true;
			SingletonMonoBehaviour<SceneSequencer>.Instance.DisableStartFadeIn = this.disableStartFadeIn;
		}

		private void Start()
		{
			var player = GameObject.FindGameObjectWithTag("Player");
			if(player != null) {
				player.SetActive(false);
			}
			if(SingletonMonoBehaviour<DragonStatus>.Instance.Dragons != null) {
				foreach(var item in SingletonMonoBehaviour<DragonStatus>.Instance.Dragons) {
					// Unity's bool conversion skips entries whose objects were destroyed, not just
					// null references.
					if(item)
						item.SetActive(false);
				}
			}
			// Without an assigned speaker, this GameObject speaks.
			if(speaker == null) {
				speaker = gameObject;
			}

			// Cached so a forced stop can halt every block in these flowcharts.
			flowcharts = this.GetComponentsInChildren<Fungus.Flowchart>();

			// 控室などから遷移してきた場合は天気をリセット
			if(!SingletonMonoBehaviour<Weather>.IsNullInstance) {
				SingletonMonoBehaviour<Weather>.Instance.IsForceChange = true;
				SingletonMonoBehaviour<Weather>.Instance.SetWeather(weather);
			}

			// Fungus.PlayBGM（非再生）対策
			nonplayableBGMAssetBundles = new List<AssetBundleReference>();

			var playBGMs = this.GetComponentsInChildren<BRIMELIN.FungusIntegration.PlayBGM>();
			for(int i = 0; i < playBGMs.Length; ++i) {
				// __NONE__ entries and null results are never stored, so they never hold up the
				// wait in Update.
				if(playBGMs[i].key == BGMKeyName.__NONE__) {
					continue;
				}
				var bgm = SingletonMonoBehaviour<BGMPlayer>.Instance.LoadAsyncNonplayableBGM(playBGMs[i].key);
				if(bgm != null) {
					nonplayableBGMAssetBundles.Add(bgm);
				}
			}

			// The event is static, so OnDestroy removes this handler to keep a destroyed starter
			// from being called.
			ConversationSequencer.OnFinished += ConversationOnFinished;
		}

		private void Update()
		{
			if(!started) {
				if(SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading) {
					return;
				}

				if(conversation == null) {
					return;
				}

				if(!SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.Finished) {
					return;
				}

				// BGM(非再生のみ)がありそれが読み込み中の場合は待つ
				foreach(var bgm in nonplayableBGMAssetBundles) {
					if(!bgm.Loaded) {
						return;
					}
				}

				if(cafeExterior != null) {
					SingletonMonoBehaviour<CafeExteriorSpawner>.Instance.Replace(cafeExterior);
				}

				// Set before starting so that later frames take the else branch and never start
				// the conversation again.
				started = true;
				SingletonMonoBehaviour<ConversationSequencer>.Instance.StartConversation(conversation, speaker, true);
				SingletonMonoBehaviour<Weather>.Instance.IsForceChange = true;
				SingletonMonoBehaviour<Weather>.Instance.SetWeather(weather);
				if(changeSunPosition) {
					// ゲーム内時刻の同期を再開される可能性があるので無効化をここまで遅延
					syncSunPositionGameTimeStash = SingletonMonoBehaviour<GameTimer>.Instance.SyncSunPositionGameTime;
					SingletonMonoBehaviour<GameTimer>.Instance.SyncSunPositionGameTime = false;	// 以後は再開しない（退店まで）
					// The GameTime ticks become a TimeSpan; the default is 10:00.
					SingletonMonoBehaviour<GameTimer>.Instance.SunPosition = new System.TimeSpan(sunPosition.Ticks);
				}
			} else {
				UpdateStopConversation();
			}
		}

		private void OnDestroy()
		{
			ConversationSequencer.OnFinished -= ConversationOnFinished;

			if(nonplayableBGMAssetBundles != null) {
				foreach(var item in nonplayableBGMAssetBundles) {
					item.Dispose();
				}
				nonplayableBGMAssetBundles.Clear();
			}
		}

		private void UpdateStopConversation()
		{
			// 会話強制停止（デバッグ用）
			if(!UnityEngine.Debug.isDebugBuild && !SingletonMonoBehaviour<GallerySceneManager>.Instance.IsGalleryMode) {
				return;
			}
			// Shift has to be held while Cancel goes down in the same frame.
			if(ConversationSequencer.InConversation && started && InputHelper.GetButton(InputAlias.DebugLShift) && InputHelper.GetButtonDown(InputAlias.Cancel)) {
				SingletonMonoBehaviour<ConversationSequencer>.Instance.StopConversation(true);
				// フローチャート中途で会話停止するとVariableやブロック実行が残るので初期化しておく
				if(flowcharts != null) {
					foreach(var flowchart in flowcharts) {
						flowchart.StopAllBlocks();
					}
				}
			}
		}
		

		private void ConversationOnFinished()
		{
			if(changeSunPosition) {
				SingletonMonoBehaviour<GameTimer>.Instance.SyncSunPositionGameTime = syncSunPositionGameTimeStash;
			}

			// Gallery mode hands the finish to the gallery manager and skips the scene change and
			// the bundle disposal.
			if(SingletonMonoBehaviour<GallerySceneManager>.Instance.IsGalleryMode) {
				SingletonMonoBehaviour<GallerySceneManager>.Instance.ConversationOnFinished();
				return;
			}

			// The static event fires for any conversation, so a finish that belongs to another one
			// is ignored.
			if(SingletonMonoBehaviour<ConversationSequencer>.Instance.GetConversation() != conversation) {
				return;
			}
			
			if(ConversationSequencer.IsDebugAutoPlay) {
				// In debug autoplay the bundles stay loaded here and are only released in
				// OnDestroy.
				var sceneList = ConversationSequencer.DebugAutoPlayNextScene();
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeSceneStoryConversationAfter(sceneList);
			} else {

				foreach(var item in nonplayableBGMAssetBundles) {
					item.Dispose();
				}
				// The list is emptied after disposal, so OnDestroy later walks an empty list.
				nonplayableBGMAssetBundles.Clear();

				if(nextScene != null) {
					// conversationと同時に設定しているとシーン遷移は終了したが同じシーンに入ったままになったりするので遅延させる
					SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeSceneStoryConversationAfter(nextScene);
				} else {
					string outputPlayerStartPointName;
					// A non-null scene from the quest system also brings the player start point,
					// which is set before the scene change.
					var sceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnStoryConversationFinished(out outputPlayerStartPointName);
					if(sceneList != null) {
						SingletonMonoBehaviour<SceneSequencer>.Instance.PlayerStartPointName = outputPlayerStartPointName;
						SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeSceneStoryConversationAfter(sceneList);
						return;
					}

					var cafeDaily = SingletonMonoBehaviour<SceneSequencer>.Instance.cafeDailyScene;
					// With no cafe daily scene either, no scene change starts.
					if(cafeDaily != null) {
						SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeSceneStoryConversationAfter(cafeDaily);
					}
				}
			}
		}
	}


	// 会話実績用
	public class ConvesationTrade
	{
		/// <summary>
		/// Static, so one value is shared by all conversations; it starts as Unrated, the enum's
		/// zero value.
		/// </summary>
		public static TradeResult result;

		//スプレットシートと同じ順番にする
		public enum TradeResult
		{
			Unrated,//未評価
			Yes,//買う
			No,//買わない
			Shortage//足りない
		}
	}
}
