/*
 * Moves the player to this marker when scenes start, if the sequencer's requested start point name
 * equals this object's name. The name is cleared on use, so one request moves the player once.
 * SetPlayerPosition then teleports the Player-tagged object, warps its NavMeshAgent, resets its
 * spring bones and updates the room camera's floor and room clip.
 */
using UnityEngine;

namespace BRIMELIN
{
	// プレイヤー起動位置設定ポイント
	public class PlayerStartPoint : MonoBehaviour
	{
		// リロード用
		public NpcNavigationArea navigationArea = null;

		public int floorIndex = -1;

		// Use this for initialization
		void Start()
		{
			// シーン開始時のプレイヤー開始位置設定を登録する
			if (SceneSequencer.CheckInstance)
			{
				SceneSequencer.Instance.OnStartedScenes += this.OnStartedScenes;
			}
		}

		void OnDestroy()
		{
			if (SceneSequencer.CheckInstance)
			{
				SceneSequencer.Instance.OnStartedScenes -= this.OnStartedScenes;
			}
		}

		private void OnStartedScenes()
		{
			if (SceneSequencer.CheckInstance && SceneSequencer.Instance.PlayerStartPointName == this.name)
			{
				SceneSequencer.Instance.PlayerStartPointName = string.Empty;

				this.SetPlayerPosition();
			}
		}

		// プレイヤーの位置をセットする
		public void SetPlayerPosition()
		{
			var playerObject = GameObject.FindGameObjectWithTag("Player");
			if (playerObject == null)
			{
				Debug.LogError("プレイヤーが見つからない");
				return;
			}

			playerObject.transform.position = this.transform.position;
			playerObject.transform.rotation = this.transform.rotation;

			var navMeshAgent = playerObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
			if (navMeshAgent != null)
			{
				// Warp moves the agent's own position too; setting only the transform would leave
				// the agent at its old place.
				navMeshAgent.Warp(this.transform.position);
			}
			else
			{
				Debug.LogError("プレイヤーの NavMeshAgent が見つからない");
			}

			// 髪の毛が変なその場にいる
			var springManager = playerObject.GetComponentInChildren<UnityChan.SpringManager>();
			if (springManager)
			{
				springManager.ResetSpring();
			}

			// A RoomController object, found by name, must exist when floorIndex is 0 or more or a
			// navigation area is set.
			RoomCameraController roomController = Utility.FindComponent<RoomCameraController>("RoomController");

			// 指定あれば階数も設定する
			if (this.floorIndex >= 0)
			{
				roomController.SetFloorIndex(this.floorIndex);
			}

			if (this.navigationArea != null)
			{
				// ナビゲーションからルームを取得してセット
				RoomClipRect roomClipRect = this.navigationArea.GetRoomClipRect();
				if (roomClipRect)
				{
					roomController.SetCurrentRoomClipRect(roomClipRect);
				}
			}
		}
	}
}
