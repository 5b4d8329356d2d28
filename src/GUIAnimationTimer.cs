/*
 * Shows a GUIAnimationController, waits idleTime seconds of paused-aware time after its
 * ShowComplete event, then hides it.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class GUIAnimationTimer : MonoBehaviour
	{
		[SerializeField]
		private GUIAnimationController controller = null;

		[SerializeField]
		private float idleTime = 1.0f;

		private bool isWait = false;
		private float timer = 0f;

		public void StartAnimation()
		{
			controller.CheckGUIAnimation();
			Show();
			// Removing before adding keeps Idle registered once across repeated StartAnimation
			// calls.
			controller.ShowComplete.RemoveListener(Idle);
			controller.ShowComplete.AddListener(Idle);
		}

		private void Show()
		{
			controller.Show(true);
		}

		private void Idle()
		{
			isWait = true;
		}

		private void Hide()
		{
			controller.Hide(true);
		}

		private void Update()
		{
			if (!isWait)
			{
				return;
			}

			// PauseManager.DeltaTime drives the wait, so the countdown follows the game's pause
			// state.
			timer += PauseManager.DeltaTime;

			if (timer >= idleTime)
			{
				Hide();
				timer = 0;
				isWait = false;
			}
		}


	}
}
