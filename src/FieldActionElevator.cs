/*
 * An elevator stop. On the action button the ElevatorManager offers the other stops of the group;
 * the player is moved to the chosen one behind a fade, and leaving on floor 1 (the cafe) may
 * advance the quest, which then changes the scene.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionElevator : FieldAction
	{
		[SerializeField]
		private int floorIndex = 0;

		[SerializeField]
		private Transform warpPoint = null;

		private GameObject player;
		private ElevatorManager elevatorManager;
		private FieldActionElevator destination;

		public int FloorIndex
		{
			get { return this.floorIndex; }
		}

		private Transform WarpPoint
		{
			get { return (this.warpPoint != null) ? this.warpPoint : this.transform; }
		}

		private void Start()
		{
			this.player = GameObject.FindGameObjectWithTag("Player");
			this.elevatorManager = this.GetComponentInParent<ElevatorManager>();
			if (this.elevatorManager == null)
			{
				// Falls back to a scene-wide search when the stop is not placed under an
				// ElevatorManager.
				this.elevatorManager = Utility.FindComponent<ElevatorManager>();
			}
		}

		private void Update()
		{
			// IsRunning stays true from the key press until the move ends or is cancelled, so a
			// second press is ignored.
			if (!this.IsActive || this.IsRunning)
			{
				return;
			}
			if (!InputHelper.GetButtonDown(InputAlias.Action))
			{
				return;
			}

			// Control is taken away and the game paused before the destination list opens;
			// OnSelected undoes both.
			this.IsRunning = true;
			this.SetController(false);
			SingletonMonoBehaviour<PauseManager>.Instance.Pause();
			this.elevatorManager.SelectDestination(this, this.OnSelected);
		}

		private void OnSelected(FieldActionElevator elevator)
		{
			SingletonMonoBehaviour<PauseManager>.Instance.Resume();
			// A null choice means the selection was cancelled, so control returns with no fade.
			if (elevator == null)
			{
				this.SetController(true);
				this.IsRunning = false;
				return;
			}
			this.destination = elevator;
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, this.OnFadeOutFinished);
		}

		private void OnFadeOutFinished()
		{
			Vector3 position = this.destination.WarpPoint.position;
			this.player.transform.position = position;
			this.player.transform.rotation = this.destination.WarpPoint.rotation;
			var navMeshAgent = this.player.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
			if (navMeshAgent != null && navMeshAgent.enabled)
			{
				// Warp moves the agent itself, so it starts from the new stop rather than its old
				// position.
				navMeshAgent.Warp(position);
			}

			// Control comes back while the screen is still faded out.
			this.SetController(true);
			this.IsRunning = false;

			// The quest is asked about the floor arrived at; a non-null SceneList replaces the
			// fade-in with a scene change.
			SceneList sceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnElevatorOut(this.destination.FloorIndex);
			if (sceneList != null)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
				return;
			}
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, null);
		}

		private void SetController(bool isEnable)
		{
			PlayerController playerController = (this.player != null) ? this.player.GetComponent<PlayerController>() : null;
			if (playerController != null)
			{
				playerController.IsEnableControll = isEnable;
			}
		}
	}
}
