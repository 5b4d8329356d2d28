/*
 * Fans show and hide requests out to a fixed array of animation controllers and raises one
 * aggregate event once enough completions are reported. ShowAll and HideAll reset their counter
 * and fire an awake event before starting the controllers. ShowComplete and HideComplete count
 * reports, and when a count reaches the array length, the matching complete event fires.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.Events;

	public class GUIAnimationManager : MonoBehaviour
	{
		[SerializeField]
		private GUIAnimationController[] animControllers = null;

		[SerializeField]
		private UnityEvent allShowAnimAwake = null;

		[SerializeField]
		private UnityEvent allHideAnimAwake = null;

		[SerializeField]
		private UnityEvent allShowAnimComplete = null;

		[SerializeField]
		private UnityEvent allHideAnimComplete = null;

		private int showCompleteCount;

		private int hideCompleteCount;

		/// <summary>
		/// When HideAll is passed false, HideComplete ignores every report, so allHideAnimComplete
		/// does not fire for that hide.
		/// </summary>
		private bool isCallHideCompleteEvent = true;

		public void ShowAll()
		{
			// Every controller is checked before the count is reset and before any Show starts.
			foreach (GUIAnimationController controller in this.animControllers)
			{
				controller.CheckGUIAnimation();
			}

			this.showCompleteCount = 0;

			this.allShowAnimAwake.Invoke();

			foreach (GUIAnimationController controller in this.animControllers)
			{
				controller.Show(true);
			}
		}

		public void ShowComplete()
		{
			++this.showCompleteCount;

			// With three controllers, the third report fires the event. Because the test is >=,
			// any further report fires it again, and an empty array fires on the first report.
			if (this.showCompleteCount >= this.animControllers.Length)
			{
				this.allShowAnimComplete.Invoke();
			}
		}

		public bool IsIdle()
		{
			foreach (GUIAnimationController controller in this.animControllers)
			{
				if (controller.IsIdle == false)
				{
					return false;
				}
			}

			return true;
		}

		public void HideAll(bool isCompleteEvent, bool isActiveControll = true)
		{
			this.isCallHideCompleteEvent = isCompleteEvent;

			this.hideCompleteCount = 0;

			this.allHideAnimAwake.Invoke();

			foreach (GUIAnimationController controller in this.animControllers)
			{
				controller.Hide(isActiveControll);
			}
		}

		public void HideComplete()
		{
			if (this.isCallHideCompleteEvent == false)
			{
				return;
			}

			++this.hideCompleteCount;

			if (this.hideCompleteCount >= this.animControllers.Length)
			{
				this.allHideAnimComplete.Invoke();
			}
		}
	}
}
