/*
 * Moves the player between rooms within one scene. On the action button, a locked entrance pauses
 * the game, disables player control and shows a message popup until it is dismissed. An unlocked
 * entrance disables control and fades out. At the end of the fade, it switches the room camera
 * rect, moves the player to the connected entrance's warp point and resets spring bones. Finally
 * it restores control and fades back in.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionRoomEntrance : FieldAction
	{
		[SerializeField]
		private FieldActionRoomEntrance connectedEntrance;

		[SerializeField]
		private Transform warpPoint;

		[SerializeField]
		private RoomClipRect roomClipRect;

		[SerializeField]
		private GameObject popupDialog;

		[SerializeField]
		private LocalizedTextReference textReference;

		/// <summary>
		/// Nothing in this class sets it; it changes only through IsLocked.
		/// </summary>
		private bool isLocked;
		private GameObject charactor;
		private UnityEngine.AI.NavMeshAgent navMeshAgent;
		private RoomCameraController roomCameraController;

		public bool IsLocked { get { return isLocked; } set { isLocked = value; } }

		/// <summary>
		/// Read by entrances that lead here; the player is placed at the connected entrance's
		/// point, not at this entrance's own point.
		/// </summary>
		public Transform WarpPoint { get { return warpPoint; } }

		//==========================================================================================
		void Start()
		{
			charactor = GameObject.FindGameObjectWithTag("Player");
			navMeshAgent = charactor.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
			roomCameraController = Utility.FindComponent<RoomCameraController>("RoomController");
		}

		//==========================================================================================
		void Update()
		{
			if (!IsActive)
			{
				return;
			}
			if (IsRunning)
			{
				return;
			}

			// アクションキー検知
			if (InputHelper.GetButtonDown(InputAlias.Action))
			{
				// 対象の方向を見る
				var player = GameObject.FindGameObjectWithTag("Player");
				Utility.LookAtXY(player.transform, transform);

				if (isLocked)
				{
					CreateLockedMessage();
				}
				else
				{
					FieldActionStart();
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, "CafeDoorOpen");
				}
			}
		}

		//==========================================================================================
		private void FieldActionStart()
		{
			SetController(false);
			IsRunning = true;
			// The room switch happens in OnFadeOutFinished, while the screen is dark.
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, OnFadeOutFinished);
		}

		//==========================================================================================
		private void OnFadeOutFinished()
		{
			// カメラをワープ先のカメラスペックに変更
			roomCameraController.SetCurrentRoomClipRect(roomClipRect);

			// ワープ処理
			if (connectedEntrance)
			{
				// ワープ先を直接指定しているので navMeshAgent.Warp ではなく transform.transform.position を書き換える
				Vector3 position = connectedEntrance.WarpPoint.position;
				charactor.transform.position = position;
				if (navMeshAgent)
				{
					navMeshAgent.Warp(position);	// 経路が無くなってしまうので、ちゃんとワープさせる
				}

				// 持っているなら、腕のゆれもリセットさせる
				UnityChan.SpringManager springManager = charactor.GetComponentInChildren<UnityChan.SpringManager>();
				if (springManager)
				{
					springManager.ResetSpring();
				}
			}

			// Control is restored and the fade-in starts even when connectedEntrance is unset; in
			// that case only the camera rect changes.
			SetController(true);
			IsRunning = false;
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, null);
		}

		//==========================================================================================
		private void CreateLockedMessage()
		{
			if (popupDialog == null)
			{
				// Without a popup prefab, a locked entrance does nothing.
				return;
			}
			// Any button index dismisses the popup and undoes the pause, the control lock and
			// IsRunning set below.
			System.Action<int> action = (index) =>
			{
				SingletonMonoBehaviour<PauseManager>.Instance.Resume();
				SetController(true);
				IsRunning = false;
			};

			SingletonMonoBehaviour<PauseManager>.Instance.Pause();
			SetController(false);
			IsRunning = true;

			string message = LocalizedTextRepository.Find(textReference);
			SingletonMonoBehaviour<DialogueManager>.Instance.CreateMsgPopup(popupDialog, message, Vector3.zero, action);
		}

		//==========================================================================================
		private void SetController(bool isEnable)
		{
			PlayerController playerCtrl = charactor.GetComponent<PlayerController>();
			if (playerCtrl)
			{
				// Without a PlayerController on the character, this does nothing.
				playerCtrl.IsEnableControll = isEnable;
			}
		}
	}
}
