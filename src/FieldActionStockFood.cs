/*
 * Lets the player open a food-stock scene from a field object, and shows a marker UI when the
 * current main quest's food is held but under-stocked. Start subscribes to scene events, finds the
 * Player-tagged object and builds the marker, hidden, under the first child. Pressing Action while
 * the base action is active and idle locks the player and turns them toward the object. It also
 * hides the marker and adds the stock scene as an overlay. Unloading that scene unlocks control
 * and clears IsRunning. Marker visibility is recomputed each time the sequencer reports started
 * scenes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	///<summary> 食材ストックのフィールドアクション </summary>
	public class FieldActionStockFood : FieldAction
	{
		/// <summary>
		/// 状態表示UIのプレハブ
		/// </summary>
		[SerializeField] private GameObject stateUIPrefab = null;

		/// <summary>
		/// プレイヤーキャラクタ
		/// </summary>
		private GameObject charactor = null;

		/// <summary>
		/// 状態表示UIオブジェクト
		/// </summary>
		private GameObject stateUIObj = null;

		/// <summary>
		/// 状態表示UI表示フラグ
		/// </summary>
		private bool isShowStateUI = false;

		/// <summary>
		/// 食材ストック
		/// </summary>
		[SerializeField, Scene] private string stockFoodScenePath = string.Empty; // 食材ストックのシーン

		/// <summary>
		/// 状態表示UIの状態
		/// </summary>
		[SerializeField] private CafeStateUI.State cafeState = CafeStateUI.State.Arrow;

		///<summary> 開始時の処理 </summary>
		private void Start()
		{
			// The static unload event is always subscribed, but the instance event only when a
			// sequencer exists; OnDestroy mirrors both.
			SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;

			if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes += OnStartedScenes;
			}

			charactor = GameObject.FindGameObjectWithTag("Player");
			CreateStateUI();
		}

		///<summary> 更新処理 </summary>
		private void Update()
		{
			// Polling stops while a run is in progress, so pressing Action inside the stock scene
			// cannot start a second run.
			if (!IsActive) { return; }
			if (IsRunning) { return; }

			if (InputHelper.GetButtonDown(InputAlias.Action))
			{
				FieldActionStart();
			}
		}

		///<summary> 破棄時 </summary>
		private void OnDestroy()
		{
			SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;

			if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes -= OnStartedScenes;
			}
		}

		///<summary> シーンがアンロードされた時の処理 </summary>
		private void OnSceneUnloaded(Scene scene)
		{
			// Unloads are ignored while the overlay flag is still set; FieldActionStart sets that
			// flag, and clearing it is left to other code.
			if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene) { return; }
			if (scene.path == stockFoodScenePath) { FieldActionEnd(); } // (シーンのパスが食材ストックのシーンだったら)
		}

		///<summary> シーンが開始された時の処理 </summary>
		private void OnStartedScenes()
		{
			// FieldActionStart hides the marker, and this handler is the only place it can be
			// shown again.
			SetShowStateUI(IsShowStateUI());
		}

		///<summary> フィールドアクション開始時 『食材ストック』 </summary>
		private void FieldActionStart()
		{
			PlayerController playerController = charactor.GetComponent<PlayerController>();
			// If the Player lacks a PlayerController, the lock and facing step is skipped but the
			// stock scene still opens.
			if (playerController)
			{
				playerController.IsEnableControll = false; // 操作しない
				Utility.LookAtXY(charactor.transform, transform); // 食材ストックの方向を向く
			}

			SetShowStateUI(false);

			// The overlay flag is set before the scene is added, so OnSceneUnloaded stays inert
			// until it is cleared. IsRunning then blocks Update from retriggering.
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
			SceneSequencer.AddScene(stockFoodScenePath); // 食材ストックへ
			IsRunning = true; // 実行中にする
		}

		///<summary> フィールドアクション終了時 </summary> // 『食材ストック』シーンから戻ってきたとき
		private void FieldActionEnd()
		{
			// Control is restored only if the component exists, matching the check in
			// FieldActionStart.
			PlayerController playerController = charactor.GetComponent<PlayerController>();
			if (playerController) { playerController.IsEnableControll = true; } // 操作できるようにする

			IsRunning = false; // 実行中でないに
		}

		/// <summary>
		/// 状態表示UIの生成
		/// </summary>
		private void CreateStateUI()
		{
			// Requires at least one child; the marker is parented to it so it follows that child.
			Transform markTransform = transform.GetChild(0); // 食材ストックの目印のオブジェクトのTransformを取得
			stateUIObj = Instantiate(stateUIPrefab, markTransform.position, Quaternion.identity, markTransform); // 目印のオブジェクトの子として生成する
			// The UI starts hidden, matching isShowStateUI's initial false, so the first
			// SetShowStateUI(true) actually activates it.
			stateUIObj.SetActive(false);

			var cafeStateUI = stateUIObj.GetComponent<CafeStateUI>();
			cafeStateUI.SetState(cafeState);
		}


		/// <summary>
		/// 状態表示UI表示フラグの設定
		/// </summary>
		private void SetShowStateUI(bool isShow)
		{
			// SetActive is called only when the flag changes, and it needs CreateStateUI to have
			// run first.
			if (isShowStateUI != isShow)
			{
				isShowStateUI = isShow;
				stateUIObj.SetActive(isShowStateUI);
			}
		}

		/// <summary>
		/// 状態表示UI表示フラグの取得
		/// </summary>
		private bool IsShowStateUI()
		{
			var sceneSequencer = SingletonMonoBehaviour<SceneSequencer>.CheckInstance;
			// The marker is never shown without a sequencer, during an event scene, or (below)
			// without a condition repository.
			if (sceneSequencer == null || sceneSequencer.IsEventScene) { return false; }

			var conditionRepository = SingletonMonoBehaviour<QuestConditionRepository>.CheckInstance;
			if (conditionRepository == null) { return false; }

			QuestTask questTask = conditionRepository.MainQuestCurrentTask;

			// With no food on the current task, the method falls through to false.
			if (questTask.food != null)
			{

				// 持っている食材の合計数
				int playerFoodNum = 0;
				ItemDataFoodstuff[] playerList = SingletonMonoBehaviour<ItemInventory>.Instance.PlayerFoodstuffList; // 持っている食材のリストを取得
				foreach (ItemDataFoodstuff data in playerList)
				{
					if (data.ProducedFoodstuff.Foodstuff == questTask.food)
					{
						playerFoodNum += data.Count;
					}

				}


				// Only the player's own items are counted here. Holding none of the quest food
				// hides the marker, whatever the stock holds.
				if (playerFoodNum == 0)
				{ //クエストで必要な食材を一つも持っていなければ表示しない
					return false;
				}

				// ストックBOXにある食材の合計数
				playerFoodNum = 0;
				// The same counter is reset and reused for the stock box total.
				ItemDataFoodstuff[] stockList = SingletonMonoBehaviour<ItemInventory>.Instance.StockFoodstuffList;
				foreach (ItemDataFoodstuff data in stockList)
				{
					if (data.ProducedFoodstuff.Foodstuff == questTask.food)
					{
						playerFoodNum += data.Count;
					}
				}

				//クエストで必要な食材がストックBOXにあるかを数で判定する
				if (playerFoodNum < questTask.foodNum)
				{
					// Example: player holds 2, stock holds 1, task needs 3; since 1 < 3 the marker
					// shows. If the stock held 3, it would return false.
					return true;
				}
			}
			return false;
		}
	}
}
