/*
 * Defers DialogueManager.CreateDialog to a later scene event, with static flags so each timing is
 * reserved at most once until it fires. The fade-in reservation hooks
 * SceneSequencer.OnFadeInFinished directly and unhooks itself when it runs. The event-scene
 * reservation only gathers a handler into OnEventSceneFinished, and EventSceneFinished must be
 * called to attach that handler to the fade-in event. When run, the handler detaches itself and
 * clears its flag.
 */
using System;

namespace BRIMELIN
{
	public class DialogReserver
	{
		private static bool isReservedOnFadeInFinished;

		private static bool isReservedOnEventSceneFinished;

		private static Action OnEventSceneFinished;

		public static void EventSceneFinished()
		{
			SceneSequencer.OnFadeInFinished += OnEventSceneFinished;
		}

		public static void ReserveDialog(DialogueManager.Timing timing)
		{
			switch (timing)
			{
			case DialogueManager.Timing.OnFadeInFinished:
				if (!isReservedOnFadeInFinished)
				{
					SceneSequencer.OnFadeInFinished += new Action(ReserveOnFadeInFinished);
					isReservedOnFadeInFinished = true;
				}
				break;
			case DialogueManager.Timing.OnEventSceneFinished:
				if (!isReservedOnEventSceneFinished)
				{
					OnEventSceneFinished = (Action)Delegate.Combine(OnEventSceneFinished, new Action(ReserveOnEventSceneFinished));
					isReservedOnEventSceneFinished = true;
				}
				break;
			}
		}

		private static void ReserveOnFadeInFinished()
		{
			isReservedOnFadeInFinished = false;
			SceneSequencer.OnFadeInFinished -= new Action(ReserveOnFadeInFinished);
			DialogueManager.Instance.CreateDialog();
		}

		private static void ReserveOnEventSceneFinished()
		{
			isReservedOnEventSceneFinished = false;
			SceneSequencer.OnFadeInFinished -= OnEventSceneFinished;
			OnEventSceneFinished = (Action)Delegate.Remove(OnEventSceneFinished, new Action(ReserveOnEventSceneFinished));
			DialogueManager.Instance.CreateDialog();
		}
	}
}
