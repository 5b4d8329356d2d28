/*
 * Plays rotation tweens set in the inspector on its own GameObject through iTween, chosen by
 * AnimationType. Run snaps the local rotation to rotateFrom and starts a local RotateTo; iTween
 * then calls CompleteRotate by name. currentanimationData holds the running entry and blocks
 * further Run calls until Stop clears it or a one-shot tween completes. Start plays the
 * AnimationTypeOnStart entry when one is set.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class GUIAnimationRotate : GUIAnimation
	{
		[System.Serializable]
		public class GUIAnimationRotateData
		{
			public AnimationType animationType = default(AnimationType);
			public Vector3 rotateFrom = Vector3.zero;
			public Vector3 rotateTo = Vector3.zero;
			public float duration = 1;
			public float delay = 0;
			public iTween.EaseType easeType = iTween.EaseType.linear;
			public iTween.LoopType loopType = iTween.LoopType.none;
			public bool ignoreTimescale = true;
		}

		/// <summary>
		/// Non-null while an entry is playing.
		/// </summary>
		private GUIAnimationRotateData currentanimationData;

		[SerializeField]
		private GUIAnimationRotateData[] animationData = new GUIAnimationRotateData[1];

		private bool isFinished = true;

		// Use this for initialization
		void Start()
		{
			if (GetAnimation(AnimationType.AnimationTypeOnStart) == null)
			{
				return;
			}

			Run(AnimationType.AnimationTypeOnStart);
		}

		private GUIAnimationRotateData GetAnimation(AnimationType type)
		{
			foreach(GUIAnimationRotateData data in this.animationData)
			{
				// The first entry with a matching type wins.
				if (data.animationType == type)
				{
					return data;
				}
			}

			return null;
		}

		public override void Run(AnimationType type)
		{
			// A Run during playback is ignored; Stop must be called first to switch entries.
			if (currentanimationData != null)
			{
				return;
			}

			currentanimationData = GetAnimation(type);

			if (currentanimationData == null)
			{
				return;
			}

			StartRotete();

			// While PauseManager is paused, the tween ignores time scale so it still moves. The
			// oncomplete name must match CompleteRotate.
			iTween.RotateTo(gameObject , iTween.Hash(
				"x" , currentanimationData.rotateTo.x ,
				"y" , currentanimationData.rotateTo.y ,
				"z" , currentanimationData.rotateTo.z ,
				"time" , currentanimationData.duration ,
				"delay" , currentanimationData.delay ,
				"looptype" , currentanimationData.loopType ,
				"easetype" , currentanimationData.easeType ,
				"ignoretimescale" ,  PauseManager.IsPaused ? true : currentanimationData.ignoreTimescale,
				"oncomplete" , "CompleteRotate" ,
				"islocal" , true
				));

			// Looping tweens count as finished at once because they never complete; one-shot
			// tweens count as unfinished until CompleteRotate.
			isFinished = currentanimationData.loopType == iTween.LoopType.none ? false : true;
		}

		public override void Stop()
		{
			iTween.Stop(gameObject);
			isFinished = true;
			currentanimationData = null;
		}

		public void StartRotete()
		{
			gameObject.transform.localRotation = Quaternion.Euler(currentanimationData.rotateFrom);
		}

		public void CompleteRotate()
		{
			// Only one-shot tweens snap to rotateTo and clear state, so a looping entry keeps Run
			// blocked until Stop.
			if (currentanimationData.loopType == iTween.LoopType.none)
			{
				gameObject.transform.localRotation = Quaternion.Euler(currentanimationData.rotateTo);
				isFinished = true;
				currentanimationData = null;
			}
		}

		public override bool IsFinished()
		{
			return this.isFinished;
		}
	}
}
