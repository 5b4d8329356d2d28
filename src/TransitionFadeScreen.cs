/*
 * Drives a full-screen overlay image whose alpha Update moves from its current value toward 1 for
 * FadeOut or 0 for FadeIn, and separately shows or hides the loading widgets and sets the progress
 * bar fill. The StartFade overloads only set up fromAlpha, toAlpha, fadeSeconds and the callback;
 * Update does the stepping and ApplyColor pushes color and alpha to the image. Because alpha is
 * kept between fades, a new fade always begins from the value the previous one reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>
	/// 画面全体のフェードとロード中の表示
	/// フェードは実時間で進む(ポーズ中も止まらない)。終わるとfinishedが立ち、コールバックが呼ばれる。
	/// フェード中に別のフェードを始めた場合、前のコールバックはその時点で呼ばれる。
	/// </summary>
	public class TransitionFadeScreen : SingletonMonoBehaviour<TransitionFadeScreen>
	{
		public enum FadeMode
		{
			FadeIn,		// 画面が見えるようになる
			FadeOut,	// 画面が隠れる
		}

		[SerializeField]
		private Image fadeImage = null;	// 画面を覆う画像(色とアルファを反映)
		[SerializeField]
		private TransitionDuration defaultDuration = null;	// 時間指定が無い時のフェード時間
		[SerializeField]
		private float defaultSeconds = 0.5f;	// defaultDurationも無い時のフェード時間
		[SerializeField]
		private GameObject loadingAnimation = null;	// ロード中の表示
		[SerializeField]
		private GameObject loadingText = null;	// ロード中の文字
		[SerializeField]
		private Image progressBar = null;	// ロードの進捗(fillAmount)

		public bool finished = true;
		public FadeMode fadeMode = FadeMode.FadeIn;

		private Color color = Color.black;
		private float alpha = 0f;
		private float fromAlpha;
		private float toAlpha;
		private float fadeSeconds;
		private float elapsedSeconds;
		private Action onFinished;
		private float progress;

		public void StartFadeIn(TransitionDuration duration = null, Action onAction = null)
		{
			StartFade(FadeMode.FadeIn, duration, onAction);
		}

		public void StartFadeOut(TransitionDuration duration = null, Action onAction = null)
		{
			StartFade(FadeMode.FadeOut, duration, onAction);
		}

		public void StartFade(FadeMode mode, TransitionDuration duration, Action onAction)
		{
			// Seconds come from the argument first, then defaultDuration, then defaultSeconds.
			float seconds = this.defaultSeconds;
			if (duration != null)
			{
				seconds = duration.duration;
			}
			else if (this.defaultDuration != null)
			{
				seconds = this.defaultDuration.duration;
			}
			StartFade(mode, seconds, onAction);
		}

		public void StartFade(FadeMode mode, float seconds, Action onAction)
		{
			// 途中で打ち切られたフェードの待ち手を止めないように
			Action interrupted = this.onFinished;
			this.onFinished = null;
			if (interrupted != null)
			{
				interrupted();
			}

			this.fadeMode = mode;
			// Starting from the current alpha lets a reversed fade continue smoothly: a FadeOut
			// stopped at 0.6 followed by a FadeIn goes from 0.6 to 0 over the full duration.
			this.fromAlpha = this.alpha;
			this.toAlpha = (mode == FadeMode.FadeOut) ? 1f : 0f;
			// Negative times become 0, which makes the next Update finish at once with t = 1.
			this.fadeSeconds = Mathf.Max(0f, seconds);
			this.elapsedSeconds = 0f;
			this.onFinished = onAction;
			this.finished = false;
		}

		public void SetColor(Color color)
		{
			// The alpha of the passed color is dropped; the overlay's alpha always comes from the
			// fade state.
			this.color = new Color(color.r, color.g, color.b, 1f);
			ApplyColor();
		}

		public void StartLoadingAnimation(bool disableText)
		{
			this.progress = 0f;
			SetActive(this.loadingAnimation, true);
			SetActive(this.loadingText, !disableText);
			ApplyProgress();
		}

		public void StopLoadingAnimation()
		{
			SetActive(this.loadingAnimation, false);
			SetActive(this.loadingText, false);
		}

		public void UpdateProgress(float progress)
		{
			this.progress = Mathf.Clamp01(progress);
			ApplyProgress();
		}

		void Start()
		{
			StopLoadingAnimation();
			ApplyColor();
		}

		void Update()
		{
			if (this.finished)
			{
				return;
			}

			this.elapsedSeconds += Time.unscaledDeltaTime;
			// Example: fadeSeconds 0.5 and elapsedSeconds 0.2 give t = 0.4, so a FadeOut from 0
			// shows alpha 0.4.
			float t = (this.fadeSeconds > 0f) ? Mathf.Clamp01(this.elapsedSeconds / this.fadeSeconds) : 1f;
			this.alpha = Mathf.Lerp(this.fromAlpha, this.toAlpha, t);
			ApplyColor();

			if (t >= 1f)
			{
				this.finished = true;
				// finished is set and the callback detached before it runs, so a callback that
				// starts another fade keeps that fade's state and callback.
				Action callback = this.onFinished;
				this.onFinished = null;
				if (callback != null)
				{
					callback();
				}
			}
		}

		private void ApplyColor()
		{
			if (this.fadeImage == null)
			{
				return;
			}
			this.fadeImage.color = new Color(this.color.r, this.color.g, this.color.b, this.alpha);
			// 透明な時は入力を遮らないように消しておく
			this.fadeImage.enabled = this.alpha > 0f;
		}

		private void ApplyProgress()
		{
			if (this.progressBar != null)
			{
				this.progressBar.fillAmount = this.progress;
			}
		}

		private static void SetActive(GameObject target, bool active)
		{
			if (target != null)
			{
				target.SetActive(active);
			}
		}
	}
}
