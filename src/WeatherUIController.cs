/*
 * Shows the current weather icon from the Weather singleton and cross-fades from the previous icon
 * when the weather changes. Start sets the icon without a fade. After that, WeatherUpdate, called
 * by its owner, compares the singleton's weather with the type last applied and calls SetWeatherUI
 * with a fade when they differ. The fade is an iTween value tween that drives FadeUpdate and ends
 * in FadeComplete, which hides the previous image again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class WeatherUIController : MonoBehaviour
    {
        /// <summary>
        /// 天気の種類とスプライト画像のセット
        /// </summary>
        [Serializable]
        public class WeatherSprite
        {
            public Sprite sprite;
            public WeatherType type = WeatherType.Sunny;
            public Color color = Color.white;
        }

        /// <summary>
        /// 天気の種類とスプライト画像の配列
        /// </summary>
        [SerializeField]
        private WeatherSprite[] weatherSprites;

        /// <summary>
        /// 現在の天気アイコン
        /// </summary>
        [SerializeField]
        private Image currentWeatherImg;

        /// <summary>
        /// 以前の天気アイコン
        /// </summary>
        [SerializeField]
        private Image previousWeatherImg;

        /// <summary>
        /// 現在の天気の種類
        /// </summary>
        private WeatherType currentWeatherType = WeatherType.Sunny;

        /// <summary>
        /// 天気アイコンを更新する
        /// </summary>
        public void SetWeatherUI(bool isCrossFade)
        {
            WeatherType type = SingletonMonoBehaviour<Weather>.Instance.CurrentWeather;
            // The type is stored before the search, so a type with no entry in weatherSprites is
            // still remembered: it triggers no further updates, and the icon stays unchanged.
            currentWeatherType = type;

            foreach (var weatherSprite in weatherSprites)
            {
                // The first entry with a matching type is used.
                if (type == weatherSprite.type)
                {
                    //現在の天気を表示しているアイコンを前の天気アイコンに差し替える
                    previousWeatherImg.sprite = currentWeatherImg.sprite;
                    // The old icon is copied to the previous image before it is replaced, so the
                    // fade runs from the old icon to the new one.
                    previousWeatherImg.color = currentWeatherImg.color;
                    
                    //アイコンを差し替え
                    currentWeatherImg.sprite = weatherSprite.sprite;
                    currentWeatherImg.color = weatherSprite.color;

                    //クロスフェードする
                    if(isCrossFade)
                    {
                        CrossFade();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// データベースの天気情報と現在の天気情報を比較する
        /// </summary>
        public void WeatherUpdate()
        {
            if (SingletonMonoBehaviour<Weather>.Instance.CurrentWeather == currentWeatherType)
            {
                return;
            }

            SetWeatherUI(true);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // The previous image stays hidden until a fade needs it.
            previousWeatherImg.enabled = false;
            this.SetWeatherUI(false);
        }

        /// <summary>
        /// クロスフェードする
        /// </summary>
        private void CrossFade()
        {
            previousWeatherImg.enabled = true;
            SetImageAlpha(previousWeatherImg, 1f);
            SetImageAlpha(currentWeatherImg, 0f);

            float time = 3f;

            // Any running fade on this object is stopped first, so a new change restarts the fade
            // from the icon that was just copied.
            iTween.Stop(gameObject);
            // Tweens a value from 0 to 1 over 3 seconds with linear easing, using unscaled time.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", time,
                "easetype", iTween.EaseType.linear,
                "onupdate", "FadeUpdate",
                "onupdatetarget", gameObject,
                "oncomplete", "FadeComplete",
                "oncompletetarget", gameObject,
                "ignoretimescale", true));
        }

        /// <summary>
        /// アニメーション終了時のコールバック
        /// </summary>
        private void FadeComplete()
        {
            previousWeatherImg.enabled = false;
        }

        /// <summary>
        /// iTween.ValueToのコールバック
        /// </summary>
        private void FadeUpdate(float a)
        {
            // At a = 0.25 the previous icon has alpha 0.75 and the current one 0.25; the two
            // alphas always sum to 1.
            SetImageAlpha(previousWeatherImg, 1f - a);
            SetImageAlpha(currentWeatherImg, a);
        }

        /// <summary>
        /// UIのアルファ値設定
        /// </summary>
        private void SetImageAlpha(Image img, float a)
        {
            // Only the alpha changes; the color stays as it was set from the weather entry.
            Color color = img.color;
            color.a = a;
            img.color = color;
        }
    }
}
