/*
 * Sets the spring manager's dynamic ratio from the current base animation clip, checking each
 * frame and applying it only when the clip name changes. Clip names are matched by suffix against
 * the settings, and a clip with no match gets back the ratio saved in Awake.
 */
using UnityEngine;

namespace BRIMELIN
{
	// アニメーション入れ替わり時に、揺れ物の追従速度を変える
	public class SpringRatioChanger : MonoBehaviour
	{
		[System.Serializable]
		class Setting
		{
			public string AnimationName = string.Empty;
			public float DynamicRatio = 0f;
		}
		// アニメーションごとの追従速度
		[SerializeField]
		private Setting[] settings;

		// 各コンポーネント
		private UnityChan.SpringManager springManager;
		private EventSceneAnimationChanger animationChanger;

		private float defaultDynamicRatio = 1f;
		private string currentClipName = string.Empty;

		void Awake()
		{
			// 最初に決めた値を覚えておく
			this.springManager = this.GetComponent<UnityChan.SpringManager>();
			// Saved once in Awake, so a ratio set later from elsewhere is not treated as the
			// default.
			this.defaultDynamicRatio = this.springManager.dynamicRatio;

			this.animationChanger = this.GetComponent<EventSceneAnimationChanger>();
		}

		void Update()
		{
			this.ChangeDynamicRatioByAnimation();
		}

		// アニメーションが変わったら速度も変える
		private void ChangeDynamicRatioByAnimation()
		{
			if (this.animationChanger == null)
			{
				return;
			}

			// 非表示だとアニメーションが取得できない
			if (this.animationChanger.IsActiveAndEnabled == false)
			{
				return;
			}

			string clipName = this.animationChanger.CurrentBaseClip.name;

			// 変更なし
			if (this.currentClipName == clipName)
			{
				return;
			}

			this.currentClipName = clipName;

			this.SetDynamicRatioByAnimation(this.currentClipName);
		}

		// アニメーションに合わせた設定にする
		public void SetDynamicRatioByAnimation(string clipName)
		{
			float dynamicRatio = this.defaultDynamicRatio;

			foreach(var setting in this.settings)
			{
				// 見つかった
				if (clipName.EndsWith(setting.AnimationName))
				{
					dynamicRatio = setting.DynamicRatio;
					break;
				}
			}

			this.springManager.dynamicRatio = dynamicRatio;
		}
	}
}
