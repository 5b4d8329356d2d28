// Stand-in for the Fungus asset (iTween commands): the base of commands that start an iTween on a target and,
// when waitUntilFinished is set, continue once iTween calls OniTweenComplete back on the command's object.
using UnityEngine;

namespace Fungus
{
	public enum iTweenAxis
	{
		None,
		X,
		Y,
		Z,
	}

	public abstract class iTweenCommand : Command
	{
		public GameObjectData _targetObject;
		public StringData _tweenName;
		public FloatData _duration = new FloatData(1f);
		public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
		public iTween.LoopType loopType = iTween.LoopType.none;
		public bool stopPreviousTweens;
		public bool waitUntilFinished = true;

		public override void OnEnter()
		{
			if (_targetObject.Value == null)
			{
				Continue();
				return;
			}
			if (stopPreviousTweens)
			{
				iTween.Stop(_targetObject.Value);
			}
			DoTween();
			if (!waitUntilFinished)
			{
				Continue();
			}
		}

		public virtual void DoTween()
		{
		}

		// iTween calls this by name ("oncomplete") with the command passed as "oncompleteparams".
		protected virtual void OniTweenComplete(object param)
		{
			var command = param as Command;
			if (command != null && command == this && waitUntilFinished)
			{
				Continue();
			}
		}

		public override string GetSummary()
		{
			if (_targetObject.Value == null)
			{
				return "Error: No target object selected";
			}
			return _targetObject.Value.name;
		}

		public override Color GetButtonColor()
		{
			return new Color32(233, 163, 180, 255);
		}
	}
}
