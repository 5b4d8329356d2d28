/*
 * Drives a world-space status bubble made of a frame sprite and an icon sprite, which follows a
 * target transform and animates with iTween. SetState is the entry point: it picks sprites for the
 * new state, then stops running tweens and starts the animation for that state. Awake has to run
 * first, because it finds the two child renderers by name, and SetSprite and OnUpdateFade write to
 * them. Only the Arrow state sets a looping sound name, which OnEnable starts and OnDisable stops.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CafeStateUI : MonoBehaviour
	{
		public enum State
		{
			None,
			Dish,
			Success,
			Failure,
			Notice,
			Order,
			Clean,
			Arrow,
			Trouble,
			Event,
		}

		public enum AnimationType
		{
			None,
			Default,
			FadeInOut,
			Arrow,
			Sequence,
		}

		private enum SpriteType
		{
			Frame,
			Icon,
			Num,
		}

		//----------------------------------------

		[SerializeField] private Sprite[] frames = null;
		/// <summary>
		/// Indexed by the State value minus one, so Dish uses element 0 and Trouble uses element 7;
		/// None and Event never read it.
		/// </summary>
		[SerializeField] private Sprite[] icons = null;
		/// <summary>
		/// Read by OnUpdateEventIcon at indices 0 to 2, one per second of the three-second Event
		/// loop, so it needs at least three entries.
		/// </summary>
		[SerializeField] private Sprite[] eventIcons = null;

		//----------------------------------------

		private State state = State.None;
		private Transform followTarget = null;
		private Vector3 followOffset = Vector3.zero;
		private SpriteRenderer[] spriteRenderers = null;
		private string fileNameSE = string.Empty;

		private void Awake()
		{
			// Sized by the Num sentinel, which gives one slot for Frame and one for Icon; a slot
			// stays null if no child renderer has the matching name.
			spriteRenderers = new SpriteRenderer[(int) SpriteType.Num];
			var renderers = GetComponentsInChildren<SpriteRenderer>();
			foreach (var renderer in renderers)
			{
				if (renderer.name == "StateFlame")
				{
					spriteRenderers[(int)SpriteType.Frame] = renderer;
				}
				else if (renderer.name == "StateIcon")
				{
					spriteRenderers[(int)SpriteType.Icon] = renderer;
				}
			}
		}

		/// <summary>
		/// Runs after the frame's Update calls, so the bubble uses the target's final position; it
		/// does nothing until SetFollowTarget has been called.
		/// </summary>
		private void LateUpdate()
		{
			if (followTarget == null)
			{
				return;
			}
			
			// 親の影響をFollowTargetだけなので、
			// 擬似的に親子付けをしPosition(Local)で調整したものと同じにしている。
			transform.position = followTarget.position + followOffset;
		}


		private void OnEnable() {
			// Only the Arrow state sets a name here, so other states neither start nor stop the
			// shared tutorial-arrow loop channel.
			if (!string.IsNullOrEmpty (fileNameSE)) {
				SEPlayer sePlayer = SEPlayer.CheckInstance;
				if (sePlayer) {
					sePlayer.PlayLoop (SEPlayer.LoopChannel.kTutorialArrow, fileNameSE, 0.4f);
				}
			}
		}
		
		private void OnDisable() {
			if (!string.IsNullOrEmpty (fileNameSE)) {
				SEPlayer sePlayer = SEPlayer.CheckInstance;
				if (sePlayer) {
					sePlayer.Stop (SEPlayer.LoopChannel.kTutorialArrow, true, 0.5f);
				}
			}
		}

		/// <summary>
		/// Sprites are set before SetAnimation runs, because FadeInOut and Sequence then overwrite
		/// the alpha and icon of those same renderers.
		/// </summary>
		public void SetState(State state)
		{
			this.state = state;
			SetupSprites();
			SetAnimation();
		}

		public void SetFollowTarget(Transform target)
		{
			// *補足
			// HeadTopを生成して取得するキャラクター毎に調整が必要な為、本来の意味と違うが仕様とする
			HeadTop head = target.GetComponentInChildren<HeadTop>(true);
			// GetComponentInChildren with true also finds an inactive HeadTop, so a character's
			// head marker is used in place of its root whenever one exists.
			if(head)
			{
				target = head.transform;
			}
			// 親子付けだと、スケールの影響について調整が必要となるため、追従処理で実装
			this.followTarget = target;
		}
		public void SetFollowOffset(Vector3 offset)
		{
			this.followOffset = offset;
		}

		private void SetAnimation()
		{
			AnimationType type = AnimationType.None;
			// Stops the sound left by an earlier Arrow state. It must run before fileNameSE is
			// cleared on the next line, because OnDisable only acts while that name is set.
			if (state != State.Arrow && isActiveAndEnabled)
			{
				OnDisable();
			}
			fileNameSE = string.Empty;

			switch (state)
			{
			case State.Success:
			case State.Failure:
				type = AnimationType.FadeInOut;
				break;
			
			case State.Arrow:
				type = AnimationType.Arrow;
				fileNameSE = "TutorialArrow";
				break;
			
			case State.Event:
				type = AnimationType.Sequence;
				break;
			
			default:
				type = AnimationType.Default;
				break;
			}

			// Stopping tweens on this object and its children clears the previous state's scale,
			// move or value loops, so they don't keep running next to the new one.
			iTween.Stop(this.gameObject, true);
			// FadeInOutの時はアルファを操る為、ここでは触らない
			if(type != AnimationType.FadeInOut)
			{
				// Restores full opacity, because an earlier FadeInOut may have left both renderers
				// at alpha 0.
				OnUpdateFade(1f);
			}
			switch (type)
			{
			case AnimationType.Default:
				// Default ping-pongs the first child's local scale between its current value and
				// 0.8 on x and y, 0.75 seconds each way.
				Transform obj = this.transform.GetChild(0);
				var param = iTween.Hash(
					"time"		, 0.75f,
					"delay"		, 0.0f,
					"x"			, 0.8f,
					"y"			, 0.8f,
					"easetype"	, iTween.EaseType.linear,
					"looptype"	, iTween.LoopType.pingPong,
					"islocal"	, true);
				iTween.ScaleTo(obj.gameObject, param);
				break;
			
			case AnimationType.FadeInOut:
				// Alpha starts at 0. The fade-in reaches 1 by 0.75 s and holds, and the fade-out
				// from 2.0 s to 2.75 s leaves the bubble transparent but still enabled.
				OnUpdateFade(0.0f);
				var paramFadeIn = iTween.Hash(
					"time"		, 0.75f,
					"delay"		, 0.0f,
					"from"		, 0.0f,
					"to"		, 1.0f,
					"easetype"	, iTween.EaseType.easeOutCirc,
					"onupdate"	, "OnUpdateFade"
				);
				// LifeTimeを2秒後から0.75秒にしたいのでDelayとTimeを調整している
				iTween.ValueTo(gameObject, paramFadeIn);

				var paramFadeOut = iTween.Hash(
					"time"		, 0.75f,
					"delay"		, 2.0f,
					"from"		, 1.0f,
					"to"		, 0.0f,
					"easetype"	, iTween.EaseType.easeInCirc,
					"onupdate"	, "OnUpdateFade"
				);
				iTween.ValueTo(gameObject, paramFadeOut);
				break;
			
			case AnimationType.Arrow:
				// Arrow bobs the first child between its current local position and (0, 0.25, 0),
				// 0.5 seconds each way.
				Transform arrow = this.transform.GetChild(0);
				var paramArrow = iTween.Hash (
					"time"		, 0.5f,
					"delay"		, 0.0f,
					"position"	, new Vector3(0, 0.25f, 0f),
					"easetype"	, iTween.EaseType.linear,
					"looptype"	, iTween.LoopType.pingPong,
					"islocal"	, true);
				iTween.MoveTo (arrow.gameObject, paramArrow);
				break;
			
			case AnimationType.Sequence:
				// The value runs from 0 to just under 3 over three seconds and repeats. Stopping
				// short of 3 keeps the truncated index at 0, 1 or 2; for example, 1.7 shows
				// eventIcons[1].
				var paramSequence = iTween.Hash(
					"time"		, 3.0f,
					"delay"		, 0.0f,
					"from"		, 0.0f,
					"to"		, 2.9999f,
					"easetype"	, iTween.EaseType.linear,
					"looptype"	, iTween.LoopType.loop,
					"onupdate"	, "OnUpdateEventIcon"
				);
				iTween.ValueTo(gameObject, paramSequence);
				break;
			}
		}

		private void OnUpdateFade(float value)
		{
			// Writes the alpha into both renderer slots, frame and icon alike, and keeps each
			// renderer's RGB.
			foreach (var renderer in spriteRenderers)
			{
				var color = renderer.color;
				color.a = value;
				renderer.color = color;
			}
		}

		private void OnUpdateEventIcon(float value)
		{
			SetSprite(SpriteType.Icon, eventIcons[(int)value]);
		}


		private void SetupSprites()
		{
			if (state == State.None)
			{
				SetSprite(SpriteType.Frame, null);
				SetSprite(SpriteType.Icon, null);
				return;
			}
			
			// Arrow shows no frame, so SetSprite disables the frame renderer; every other state
			// uses frames[0].
			var frame = (state == State.Arrow) ? null : frames[0];
			SetSprite(SpriteType.Frame, frame);

			if (state != State.Event)
			{
				// For example, Order (5) picks icons[4]. Event is skipped because its icon is
				// driven by the Sequence tween.
				int index = (int) state - 1;
				var icon = icons[index];
				SetSprite(SpriteType.Icon, icon);
			}
		}

		private void SetSprite(SpriteType type, Sprite sprite)
		{
			var spriteRenderer = spriteRenderers[(int)type];
			spriteRenderer.sprite = sprite;
			// A null sprite disables the renderer instead of leaving an empty one enabled.
			spriteRenderer.enabled = sprite != null;
		}
	}
}
