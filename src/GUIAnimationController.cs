/*
 * Plays the show and hide animations of the GUIAnimation components under its object (all but the
 * stand-alone ones) together, and raises ShowComplete or HideComplete once every one of them has
 * finished. Hide(true) also deactivates the object at the end; Show(true) activates it first.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BRIMELIN
{
	public class GUIAnimationController : MonoBehaviour
	{
		private enum Phase
		{
			Idle,
			Show,
			Hide,
		}

		public UnityEvent ShowComplete = new UnityEvent();

		public UnityEvent HideComplete = new UnityEvent();

		private GUIAnimation[] animations;
		private Phase phase = Phase.Idle;
		private bool deactivateOnHide;

		/// <summary>
		/// No show or hide is in progress.
		/// </summary>
		public bool IsIdle
		{
			get { return this.phase == Phase.Idle; }
		}

		/// <summary>
		/// Collects the animations again (after children change).
		/// </summary>
		public void CheckGUIAnimation()
		{
			var found = this.GetComponentsInChildren<GUIAnimation>(true);
			var list = new System.Collections.Generic.List<GUIAnimation>();
			foreach (var animation in found)
			{
				if (!animation.IsStandAlone)
				{
					list.Add(animation);
				}
			}
			this.animations = list.ToArray();
		}

		public void Show(bool activate = false)
		{
			if (activate)
			{
				this.gameObject.SetActive(true);
			}
			this.Play(GUIAnimation.AnimationType.AnimationTypeShow);
			this.phase = Phase.Show;
		}

		public void Hide(bool deactivate)
		{
			this.deactivateOnHide = deactivate;
			this.Play(GUIAnimation.AnimationType.AnimationTypeHide);
			this.phase = Phase.Hide;
		}

		public bool IsAnimationFinished()
		{
			if (this.animations == null)
			{
				this.CheckGUIAnimation();
			}
			foreach (var animation in this.animations)
			{
				if (animation != null && !animation.IsFinished())
				{
					return false;
				}
			}
			return true;
		}

		private void Play(GUIAnimation.AnimationType type)
		{
			if (this.animations == null)
			{
				this.CheckGUIAnimation();
			}
			foreach (var animation in this.animations)
			{
				if (animation == null)
				{
					continue;
				}
				animation.Stop();
				animation.Run(type);
			}
		}

		private void Update()
		{
			if (this.phase == Phase.Idle || !this.IsAnimationFinished())
			{
				return;
			}

			Phase finished = this.phase;
			this.phase = Phase.Idle;
			if (finished == Phase.Show)
			{
				this.ShowComplete.Invoke();
			}
			else
			{
				this.HideComplete.Invoke();
				if (this.deactivateOnHide)
				{
					this.gameObject.SetActive(false);
				}
			}
		}
	}
}
