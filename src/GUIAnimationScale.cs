/*
 * Plays scale tweens set in the inspector on its own GameObject through iTween, chosen by
 * AnimationType. Only x and y are animated; z keeps its current value. Run sets the start scale,
 * starts a local ScaleTo, and iTween calls CompleteScale by name. currentanimationData holds the
 * running entry and blocks further Run calls until Stop clears it or a one-shot tween completes.
 * Start plays the AnimationTypeOnStart entry when one is set.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class GUIAnimationScale : GUIAnimation
	{
		[System.Serializable]
		public class GUIAnimationScaleData
		{
			public AnimationType animationType = default(AnimationType);
			public Vector2 scaleFrom = Vector2.one;
			public Vector2 scaleTo = Vector2.one;
			public float duration = 1;
			public float delay = 0;
			public iTween.EaseType easeType = iTween.EaseType.linear;
			public iTween.LoopType loopType = iTween.LoopType.none;
			public bool ignoreTimescale = true;
		}

		/// <summary>
		/// Non-null while an entry is playing.
		/// </summary>
		private GUIAnimationScaleData currentanimationData;

		[SerializeField]
		private GUIAnimationScaleData[] animationData = new GUIAnimationScaleData[1];
		/// <summary>
		/// Returns the array itself, so changes made by a caller alter the configured entries.
		/// </summary>
		public GUIAnimationScaleData[] GetGUIAnimationScaleData{ get{ return animationData; } }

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

		private GUIAnimationScaleData GetAnimation(AnimationType type)
		{
			foreach(GUIAnimationScaleData data in this.animationData)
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

			StartScale();

			// While PauseManager is paused, the tween ignores time scale. The oncomplete name must
			// match CompleteScale.
			iTween.ScaleTo(gameObject , iTween.Hash(
				"x" , currentanimationData.scaleTo.x ,
				"y" , currentanimationData.scaleTo.y ,
				"time" , currentanimationData.duration ,
				"delay" , currentanimationData.delay ,
				"looptype" , currentanimationData.loopType ,
				"easetype" , currentanimationData.easeType ,
				"ignoretimescale" ,  PauseManager.IsPaused ? true : currentanimationData.ignoreTimescale,
				"oncomplete" , "CompleteScale" ,
				"islocal" , true
			));

			// Looping tweens count as finished at once; one-shot tweens count as unfinished until
			// CompleteScale.
			isFinished = currentanimationData.loopType == iTween.LoopType.none ? false : true;
		}

		public override void Stop()
		{
			iTween.Stop(gameObject);
			isFinished = true;
			currentanimationData = null;
		}

		public void StartScale()
		{
			// Only x and y come from the data; z is carried over from the current scale.
			gameObject.transform.localScale = new Vector3(currentanimationData.scaleFrom.x, currentanimationData.scaleFrom.y, gameObject.transform.localScale.z);
		}

		public void CompleteScale()
		{
			// Only one-shot tweens snap to scaleTo and clear state, so a looping entry keeps Run
			// blocked until Stop.
			if (currentanimationData.loopType == iTween.LoopType.none)
			{
				gameObject.transform.localScale = new Vector3(currentanimationData.scaleTo.x, currentanimationData.scaleTo.y, gameObject.transform.localScale.z);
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
