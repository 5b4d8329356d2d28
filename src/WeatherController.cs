/*
 * Follows the weather reported by the Weather singleton and eases the sky, clouds, effects,
 * terrain grass and WindZone between per-weather presets. Start records the current weather and
 * runs InitSetting, which fills the static handle sets of both nested setting classes and applies
 * the current preset at ratio 1; every later Transition depends on those handles. When Weather
 * reports a change, Update either applies it at once if the change is forced, or advances a timer
 * and passes the ratio from 0 to 1 to Transition on each frame. That Transition picks a
 * WeatherSetting from the cloud and rain flags and a WindSetting from the strong-wind flag. On a
 * timed change the new weather is committed and BGMManager is notified when the ratio reaches 1.
 */
using System;
using UnityEngine;
using uSky = usky;

namespace BRIMELIN
{
    /// <summary>
    /// Weather のインスタンスから天候を把握し、適切なスカイボックスの更新を行います.
    /// 天候の切り替え時に遷移処理も行います.
    /// </summary>
    public class WeatherController : MonoBehaviour
    {
        #region Enumeration

        /// <summary>
        /// 天候設定の種類を表します.
        /// </summary>
        public enum WeatherSettingType
        {
            /// <summary>
            /// The order Sunny, Cloudy, Rainy must match weatherSettings, which GetWeatherSetting
            /// indexes by casting this enum. Num is the count, three, not a setting.
            /// </summary>
            Sunny,      // 晴れ
            Cloudy,     // 曇り.
            Rainy,      // 雨.
            Num,        // 種類の数.
        }

        /// <summary>
        /// 風設定の種類を表します.
        /// </summary>
        public enum WindSettingType
        {
            /// <summary>
            /// Normal is 0 and Strong is 1 when indexing windSettings. TransitionWithWind makes the
            /// same 0 or 1 choice, from the StrongWind flag, to index cloudsTexture and
            /// particleObjects.
            /// </summary>
            Normal,     // 通常の風.
            Strong,     // 強い風.
            Num,        // 種類の数.
        }

        #endregion

        #region Declaration of sub classes

        /// <summary>
        /// 天候ごとの設定を表すクラスです.
        /// スカイボックスの各パラメータを個別に持ちます.
        /// 遷移時はパラメータごとにラープを行います.
        /// </summary>
        [Serializable]
        private class WeatherSetting
        {
            #region Properties

            /// <summary>
            /// スカイボックス用のオブジェクトを取得または設定します.
            /// </summary>
            public static HandleObjects Objects { get; set; }

            #endregion

            #region Fields

            /// <summary>
            /// The four lighting gradients are never blended by this class. Transition either
            /// assigns them to uSkyLighting or passes the target gradients with the ratio, and it
            /// never reads the from setting's gradients.
            /// </summary>
            [Header( "uSky Lighting" )]
            [SerializeField]
            private Gradient lightColor;        // ライトの色.
            [SerializeField]
            private Gradient skyColor;          // Skybox環境の色.
            [SerializeField]
            private Gradient equatorColor;      // Skybox環境の色.
            [SerializeField]
            private Gradient groundColor;       // Skybox環境の色.

            /// <summary>
            /// Needs at least two textures, because TransitionWithWind always reads index 0 for
            /// normal wind or index 1 for strong wind.
            /// </summary>
            [Header( "uSky Clouds 2D" )]
            [SerializeField]
            private Texture[] cloudsTexture;    // 雲のテクスチャ.

            [Header( "uSky Fog Gradient" )]
            [SerializeField]
            private Gradient fogColor;          // フォグの色.

            /// <summary>
            /// Range limits only the Inspector sliders. SmoothStep clamps its ratio, so the eased
            /// value always stays between the two settings' values.
            /// </summary>
            [Header( "uSky Pro" )]
            [SerializeField, Range( 0f, 10f )]
            private float exposure = 1f;        // カメラの露出.
            [SerializeField, Range( 0f, 20f )]
            private float mieScattering = 1f;   // ミー散乱.
            [SerializeField, Range( 0f, 0.9995f )]
            private float sunAnisotropyFactor = 0.76f;  // 日光の異方性(cosθ).
            [SerializeField, Range( 0.001f, 10f )]
            private float sunSize = 1f;         // 太陽の大きさ.

            [Header( "uSky Pro - Night Sky" )]
            [SerializeField, Range( 0f, 5f )]
            private float starIntensity = 1f;   // 星の強さ.
            [SerializeField, Range( 0f, 2f )]
            private float outerSpaceIntensity = 0.25f; // 夜空の濃さ.
            [SerializeField, Range( 0f, 5f )]
            private float moonSize = 1f;        // 月の大きさ.

            /// <summary>
            /// These two intensities are applied to uSkyLighting, not uSkyPro, even though they sit
            /// under the Night Sky header.
            /// </summary>
            [SerializeField, Range( 0f, 8f )]
            private float sunIntensity = 1f;    // 太陽光の強さ.
            [SerializeField, Range( 0f, 1f )]
            private float moonIntensity = 0.2f; // 月光の強さ.
            [Header( "uSky Pro - Sun and Moon Light" )]
            [SerializeField, Range( 0f, 1f )]
            private float sunShadowStrength = 0.8f;     // 太陽光の影の濃さ.
            [SerializeField, Range( 0f, 1f )]
            private float moonShadowStrength = 0.6f;     // 月光の影の濃さ.

            [Header( "uSky Light Shafts" )]
            [SerializeField, Range( 0f, 1f )]
            private float bloomThreshold = 0.5f;    // God Ray の閾値. 隙間感を調整.
            [SerializeField, Range( 0f, 1f )]
            private float occlusionMaskDarkness = 0.75f;    // 遮蔽してるときのマスク強度. 黒くしていくと最終的に画面がワントーンになる.

            /// <summary>
            /// The effect roots are switched only when there are exactly two, index 0 for normal
            /// and 1 for strong wind. Any other length skips that setting's part of the swap.
            /// </summary>
            [Header( "Etc" )]
            [SerializeField]
            private GameObject[] particleObjects;   // エフェクトのルートオブジェクト.

            #endregion

            #region Public methods

            /// <summary>
            /// 遷移を行います.
            /// </summary>
            /// <param name="from">遷移元.</param>
            /// <param name="to">遷移先.</param>
            /// <param name="time">遷移割合.</param>
            public static void Transition( WeatherSetting from, WeatherSetting to, float time )
            {
                // 遷移が最初のフレームか.
                // 最初のフレームなら適応させるだけで補間が起きない.
                bool isFirst = time >= 1f;

                // uSky Lighting.
                uSky.uSkyLighting uSkyLighting = Objects.uSkyLighting;
                // isFirst holds only once the ratio is 1: at start-up, on a forced change, and on
                // the last frame of a timed change. At that point the gradients are assigned
                // outright and any pending next targets are cleared.
                if ( uSkyLighting != null )
                {
                    // SmoothStep eases at both ends. From 1 to 0.2, time 0.5 gives 0.6, while time
                    // 0.25 gives about 0.88 because the curve starts slowly.
                    uSkyLighting.SunIntensity = Mathf.SmoothStep( from.sunIntensity, to.sunIntensity, time );
                    uSkyLighting.MoonIntensity = Mathf.SmoothStep( from.moonIntensity, to.moonIntensity, time );

                    if ( isFirst )
                    {
                        // The next slots are cleared before the final gradients are set, so
                        // uSkyLighting is left with no pending target after the switch completes.
                        uSkyLighting.nextLightColor = null;
                        uSkyLighting.nextSkyColor = null;
                        uSkyLighting.nextEquatorColor = null;
                        uSkyLighting.nextGroundColor = null;

                        uSkyLighting.LightColor = to.lightColor;
                        uSkyLighting.Ambient.SkyColor = to.skyColor;
                        uSkyLighting.Ambient.EquatorColor = to.equatorColor;
                        uSkyLighting.Ambient.GroundColor = to.groundColor;
                    }
                    else
                    {
                        // Mid-transition, the target gradients and the current ratio are handed
                        // over again on every frame.
                        uSkyLighting.nextLightColor = to.lightColor;
                        uSkyLighting.nextSkyColor = to.skyColor;
                        uSkyLighting.nextEquatorColor = to.equatorColor;
                        uSkyLighting.nextGroundColor = to.groundColor;
                        uSkyLighting.lerpTime = time;
                    }
                }

                // uSky Clouds 2D.
                // Texture は WithWind で遷移.

                // uSky Pro.
                uSkyPro uSkyPro = uSkyPro.instance;
                // uSkyPro is read from its static instance on each call, not from the stored
                // handles, and is skipped when that instance is null.
                if ( uSkyPro != null )
                {
                    uSkyPro.Exposure = Mathf.SmoothStep( from.exposure, to.exposure, time );
                    uSkyPro.MieScattering = Mathf.SmoothStep( from.mieScattering, to.mieScattering, time );
                    uSkyPro.SunAnisotropyFactor = Mathf.SmoothStep( from.sunAnisotropyFactor, to.sunAnisotropyFactor, time );
                    uSkyPro.SunSize = Mathf.SmoothStep( from.sunSize, to.sunSize, time );
                    uSkyPro.StarIntensity = Mathf.SmoothStep( from.starIntensity, to.starIntensity, time );
                    uSkyPro.OuterSpaceIntensity = Mathf.SmoothStep( from.outerSpaceIntensity, to.outerSpaceIntensity, time );
                    uSkyPro.MoonSize = Mathf.SmoothStep( from.moonSize, to.moonSize, time );
                }

                // uSky - Sun and Moon Light.
                Light uSkySunLight = Objects.uSkySunLight;
                // Only the shadow strength of the sun and moon lights is eased here; their
                // intensities go through uSkyLighting above.
                if ( uSkySunLight != null )
                {
                    uSkySunLight.shadowStrength = Mathf.SmoothStep( from.sunShadowStrength, to.sunShadowStrength, time );
                }
                Light uSkyMoonLight = Objects.uSkyMoonLight;
                if ( uSkyMoonLight != null )
                {
                    uSkyMoonLight.shadowStrength = Mathf.SmoothStep( from.moonShadowStrength, to.moonShadowStrength, time );
                }

                // uSky Light Shafts.
                uSky.uSkyLightShafts uSkyLightShafts = Objects.uSkyLightShafts;
                if ( uSkyLightShafts != null )
                {
                    uSkyLightShafts.BloomThreshold = Mathf.SmoothStep( from.bloomThreshold, to.bloomThreshold, time );
                    uSkyLightShafts.OcclusionMaskDarkness = Mathf.SmoothStep( from.occlusionMaskDarkness, to.occlusionMaskDarkness, time );
                }

                // uSky Fog Gradient.
                uSky.uSkyFogGradient uSkyFogGradient = Objects.uSkyFogGradient;
                if ( uSkyFogGradient != null )
                {
                    // Fog follows the lighting-gradient pattern: it is assigned outright at ratio
                    // 1, and otherwise passed as the next fog color together with the ratio.
                    if ( isFirst )
                    {
                        uSkyFogGradient.nextFogColor = null;
                        uSkyFogGradient.FogColor = to.fogColor;
                    }
                    else
                    {
                        uSkyFogGradient.nextFogColor = to.fogColor;
                        uSkyFogGradient.lerpTime = time;
                    }
                }
            }

            /// <summary>
            /// 風による影響の遷移を行います.
            /// </summary>
            /// <param name="from">遷移元.</param>
            /// <param name="to">遷移先.</param>
            /// <param name="fromType">遷移元の天候種.</param>
            /// <param name="toType">遷移先の天候種.</param>
            /// <param name="time">遷移割合.</param>
            public static void TransitionWithWind( WeatherSetting from, WeatherSetting to, WeatherType fromType, WeatherType toType, float time )
            {
                // 遷移が最初のフレームか.
                // 最初のフレームなら適応させるだけで補間が起きない.
                bool isFirst = time >= 0.5f;

                // In this method isFirst holds from a ratio of 0.5. The particle swap below
                // therefore runs on every frame of the second half of a timed change, and also on
                // each call at ratio 1.
                bool isFromStrongWind = Weather.HasWeatherFlag( fromType, WeatherFlags.StrongWind );
                bool isToStrongWind = Weather.HasWeatherFlag( toType, WeatherFlags.StrongWind );
                // The wind index is chosen only from the StrongWind flag; the setting itself was
                // already picked from the cloud and rain flags. The cloud textures are eased over
                // the whole 0 to 1 range.
                int fromIndex = isFromStrongWind ? 1 : 0;
                int toIndex = isToStrongWind ? 1 : 0;

                // uSky Clouds 2D.
                Objects.TransitionClouds( from.cloudsTexture[fromIndex], to.cloudsTexture[toIndex], time );

                // Weather Effect.
                if ( isFirst )
                {
                    // Disable.
                    if ( from.particleObjects != null &&
                         from.particleObjects.Length == 2 )
                    {
                        // Only running systems are stopped, and only stopped ones are started, so
                        // repeated calls in the second half do not restart effects. When from and
                        // to share the same setting and index, as in the initial call, the same
                        // root is stopped and then started again within this call.
                        GameObject disableParticleRoot = from.particleObjects[fromIndex];
                        var particleSystems = disableParticleRoot.GetComponentsInChildren<ParticleSystem>();
                        foreach ( ParticleSystem particleSystem in particleSystems )
                        {
                            if ( particleSystem.isPlaying )
                            {
                                particleSystem.Stop();
                            }
                        }
                    }

                    // Enable.
                    if ( to.particleObjects != null &&
                         to.particleObjects.Length == 2 )
                    {
                        GameObject enableParticleRoot = to.particleObjects[toIndex];
                        var particleSystems = enableParticleRoot.GetComponentsInChildren<ParticleSystem>();
                        foreach ( ParticleSystem particleSystem in particleSystems )
                        {
                            if ( particleSystem.isPlaying == false )
                            {
                                particleSystem.Play();
                            }
                        }
                    }
                }
            }

            #endregion

            #region Declaration of nested classes

            /// <summary>
            /// スカイボックス用のオブジェクトを扱うクラスです.
            /// </summary>
            public class HandleObjects
            {
                #region Fields

                /// <summary>
                /// uSky Lighting.
                /// </summary>
                public uSky.uSkyLighting uSkyLighting;
                /// <summary>
                /// uSky Clouds 2D.
                /// </summary>
                public uSky.uSkyClouds2D uSkyClouds2D;
                /// <summary>
                /// uSky - Sun and Moon Light.
                /// </summary>
                public Light uSkySunLight;
                /// <summary>
                /// uSky - Sun and Moon Light.
                /// </summary>
                public Light uSkyMoonLight;
                /// <summary>
                /// uSky Light Shafts.
                /// </summary>
                public uSky.uSkyLightShafts uSkyLightShafts;
                /// <summary>
                /// uSky Fog Gradient.
                /// </summary>
                public uSky.uSkyFogGradient uSkyFogGradient;

                /// <summary>
                /// Setup fills these IDs only when uSkyClouds2D exists, which is the same condition
                /// TransitionClouds checks before using them.
                /// </summary>
                private int fromTextureID;      // _CloudSampler.
                private int toTextureID;        // _CloudSampler2.
                private int textureWeightID;    // _TextureWeight.

                #endregion

                #region Public methods

                /// <summary>
                /// What you want to do at WeatherSetting 'Start'.
                /// </summary>
                public void Setup()
                {
                    // The new MaterialPropertyBlock replaces whatever uSkyClouds2D held before, so
                    // the later SetTexture and SetFloat calls write into this block.
                    if ( uSkyClouds2D != null )
                    {
                        // Allocate here.
                        // Because of the 'uSky' bug.
                        uSkyClouds2D.Properties = new MaterialPropertyBlock();

                        // The IDs are looked up once here, so each frame's property writes use
                        // integer IDs instead of strings.
                        fromTextureID = Shader.PropertyToID( "_CloudSampler" );
                        toTextureID = Shader.PropertyToID( "_CloudSampler2" );
                        textureWeightID = Shader.PropertyToID( "_TextureWeight" );
                    }
                }

                /// <summary>
                /// Clouds's textures transition.
                /// Please note that 'uSkyClouds2D' is a problematic code.
                /// </summary>
                /// <param name="from">Transition from.</param>
                /// <param name="to">Transition destination.</param>
                /// <param name="time">TIme from 0.0f to 1.0f.</param>
                public void TransitionClouds( Texture from, Texture to, float time )
                {
                    if ( uSkyClouds2D != null )
                    {
                        // The weight rises as time to the fourth power, so the cloud change comes
                        // late: time 0.5 gives 0.0625 and time 0.9 gives about 0.66.
                        float w = EaseInQuart( 0.0f, 1.0f, time );

                        // Both textures and the weight are rewritten on every call, so the block
                        // always holds the latest pair and ratio.
                        uSkyClouds2D.Properties.SetTexture( fromTextureID, from );
                        uSkyClouds2D.Properties.SetTexture( toTextureID, to );
                        uSkyClouds2D.Properties.SetFloat( textureWeightID, w );
                    }
                }

                #endregion

                #region Private methods

                /// <summary>
                /// Equation of 'EaseIn Quart'. Ease in Poly t^4.
                /// </summary>
                /// <param name="start">Start value.</param>
                /// <param name="end">End value.</param>
                /// <param name="value">Change rate.</param>
                /// <returns>Calculated value.</returns>
                private static float EaseInQuart( float start, float end, float value )
                {
                    // end becomes the span from start. With start 0 and end 1 the result is value
                    // to the fourth power, and value is not clamped.
                    end -= start;
                    return end * value * value * value * value + start;
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// 風に関する設定を表すクラスです.
        /// </summary>
        [Serializable]
        private class WindSetting
        {
            #region Properties

            /// <summary>
            /// オブジェクトを取得または設定します.
            /// </summary>
            public static HandleObjects Objects { get; set; }

            #endregion

            #region Fields

            /// <summary>
            /// Transition writes grassSpeed to wavingGrassStrength, grassSize to wavingGrassSpeed
            /// and grassBlending to wavingGrassAmount.
            /// </summary>
            [Header( "Terrain" )]
            [SerializeField, Range( 0.0f, 1.0f )]
            private float grassSpeed = 0.7f;                // 草木の揺れ速度.
            [SerializeField, Range( 0.0f, 1.0f )]
            private float grassSize = 0.9f;                 // 草木の揺れサイズ.
            [SerializeField, Range( 0.0f, 1.0f )]
            private float grassBlending = 0.75f;            // 草木の揺れブレンド.

            [Header( "Wind Zone" )]
            [SerializeField]
            private float main = 1f;                        // Global wind force multiplier.
            [SerializeField]
            private float pulseFrequency = 1f;              // Frequency of a wind gust or lull.
            [SerializeField]
            private float pulseMagnitude = 0.5f;            // Strength of a wind gust or lull.
            [SerializeField]
            private float turbulence = 0.01f;               // Adds a Perlin noise effect to wind to create a less uniform appearance.

            #endregion

            #region Public methods

            /// <summary>
            /// 遷移を行います.
            /// </summary>
            /// <param name="from">遷移元.</param>
            /// <param name="to">遷移先.</param>
            /// <param name="time">遷移割合.</param>
            public static void Transition( WindSetting from, WindSetting to, float time )
            {
                // 遷移が最初のフレームか.
                // 最初のフレームなら適応させるだけで補間が起きない.
                bool isFirst = time >= 1f;
                // Wind is not eased; nothing is written until the ratio reaches 1. Terrain and
                // WindZone therefore jump to the target at the end of a timed change, and at once
                // on start-up or a forced change.
                if ( isFirst == false )
                {
                    return;
                }

                // Terrain.
                Terrain terrain = Terrain.activeTerrain;
                // Terrain.activeTerrain is null in a scene without an active terrain, and then
                // only the WindZone is updated.
                if ( terrain != null )
                {
                    // Terrain Data.
                    TerrainData terrainData = terrain.terrainData;
                    terrainData.wavingGrassStrength = to.grassSpeed;
                    terrainData.wavingGrassSpeed = to.grassSize;
                    terrainData.wavingGrassAmount = to.grassBlending;
                }

                // WindZone.
                WindZone windOutside = Objects.windZone;
                // If InitSetting found no WindZone, this handle is null and the wind values are
                // not applied.
                if ( windOutside != null )
                {
                    windOutside.windMain = to.main;
                    windOutside.windPulseFrequency = to.pulseFrequency;
                    windOutside.windPulseMagnitude = to.pulseMagnitude;
                    windOutside.windTurbulence = to.turbulence;
                }
            }

            #endregion

            #region Declaration of nested classes

            /// <summary>
            /// オブジェクトを扱うクラスです.
            /// </summary>
            public class HandleObjects
            {
                #region Fields

                /// <summary>
                /// 風.
                /// </summary>
                public WindZone windZone;

                #endregion
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Read only in Start, so changing it at runtime neither adds nor removes the debug window.
        /// </summary>
        [SerializeField]
        private bool isDebugDraw;
        /// <summary>
        /// Gates all of Update. While it is false, changes in Weather go unnoticed, and a
        /// transition in progress freezes at its current ratio. The debug window can toggle it.
        /// </summary>
        [SerializeField]
        private bool updateWeather = true;
        /// <summary>
        /// Divides the timer to give the ratio. With 3 seconds at 60 frames per second, each frame
        /// adds about 0.0056. A value of 0 switches on the first frame, because the capped ratio
        /// becomes 1 and the timer already meets the duration.
        /// </summary>
        [SerializeField]
        private float transitionDuration = 3f;      // 遷移時間(秒).
        /// <summary>
        /// Needs three entries, indexed by WeatherSettingType.
        /// </summary>
        [SerializeField]
        private WeatherSetting[] weatherSettings =  // 天候に関する設定.
        {
            new WeatherSetting(),
            new WeatherSetting(),
            new WeatherSetting(),
        };
        /// <summary>
        /// Needs two entries, indexed by WindSettingType.
        /// </summary>
        [SerializeField]
        private WindSetting[] windSettings =    // 風に関する設定.
        {
            new WindSetting(),
            new WindSetting(),
        };
        /// <summary>
        /// weather is the applied state and nextWeather is the target. They differ only while a
        /// timed change is running, which is the condition Update tests.
        /// </summary>
        private WeatherType weather = WeatherType.Sunny;        // 適用中の天候種.
        private WeatherType nextWeather = WeatherType.Sunny;    // 遷移先の天候種.
        /// <summary>
        /// Seconds since the current target was taken; it is reset only when a new target is
        /// chosen.
        /// </summary>
        private float transitionTimer;                          // 遷移時間計測.

        #endregion

        #region Unity events

        /// <summary>
        /// アプリケーション開始時の処理です.
        /// </summary>
        private void Start()
        {
            // 現在の天候を取得する.
            weather = SingletonMonoBehaviour<Weather>.Instance.CurrentWeather;
            // weather must be read before InitSetting, because its initial transition applies
            // this.weather. With nextWeather equal to weather, Update starts with no pending
            // change.
            nextWeather = weather;

            // 初期値の設定.
            this.InitSetting();

            // The debug window is added only when an IMGUIWindowOwner exists and isDebugDraw is
            // set. It is 280 by 48, placed at the top with its left edge at the horizontal middle
            // of the GUI screen.
            IMGUIWindowOwner windowOwner = IMGUIWindowOwner.Instance;
            if ( windowOwner != null &&
                 this.isDebugDraw )
            {
                Vector2 scale = new Vector2( 280f, 48f );
                Rect windowRect = new Rect( windowOwner.GuiScreenSize.x / 2f, 0f, scale.x, scale.y );
                IMGUIWindowOwner.Entry entry = new IMGUIWindowOwner.Entry( windowRect, "Weather", this.WindowCallback );
                windowOwner.AddEntry( entry );
            }
        }

        /// <summary>
        /// 毎フレームの処理です.
        /// </summary>
        private void Update()
        {
            // 必要がなければ更新しない.
            if ( this.updateWeather == false )
            {
                return;
            }

            // 天候切り替え.
            if ( this.weather != this.nextWeather )
            {
                // The timer advances only while a change is pending. The ratio is capped, so an
                // overshoot such as 3.01 over 3 still passes exactly 1.
                this.transitionTimer += Time.deltaTime;

                // 遷移割合を計算.
                float time = Mathf.Min( this.transitionTimer / this.transitionDuration, 1f );
                // Each frame eases from the original weather's preset, not from the values applied
                // on the previous frame.
                this.Transition( this.weather, this.nextWeather, time );

                // 天候の切り替え.
                // 遷移しきったら現在の天候を変更.
                if ( this.transitionTimer >= this.transitionDuration )
                {
                    // Setting weather equal to nextWeather ends the timed branch. BGMManager is
                    // told the new weather only on this path, not on the forced path below.
                    this.weather = this.nextWeather;

                    SingletonMonoBehaviour<BGMManager>.Instance.CheckWeatherEnv( this.weather );
                }
            }
            // Weather の天候を確認して、天候の切り替えを必要ならば行う.
            else
            {
                // Weather is polled only when no change is pending, so a change reported
                // mid-transition is taken after the current one commits, and only if Weather still
                // differs then.
                WeatherType nextWeather = SingletonMonoBehaviour<Weather>.Instance.CurrentWeather;
                if ( this.weather != nextWeather )
                {
                    this.nextWeather = nextWeather;
                    // The first ratio on the next frame is that frame's deltaTime divided by
                    // transitionDuration.
                    this.transitionTimer = 0f;

                    // A forced change is applied at ratio 1 in the same frame, and the flag is
                    // cleared so it is consumed once. Because weather then equals nextWeather, the
                    // next frame sees no pending change.
                    if ( SingletonMonoBehaviour<Weather>.Instance.IsForceChange )
                    {
                        SingletonMonoBehaviour<Weather>.Instance.IsForceChange = false;
                        this.Transition( this.weather, this.nextWeather, 1f );

                        this.weather = this.nextWeather;

                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// 初期値を登録します.
        /// </summary>
        private void InitSetting()
        {
            // Weather Setting.
            var hSetting = new WeatherSetting.HandleObjects();

            // Skybox Setting.
            hSetting.uSkyLighting = uSkyPro.instance.GetComponent<uSky.uSkyLighting>();
            // uSkyPro.instance, uSkySun.instance, uSkyMoon.instance and Camera.main are
            // dereferenced directly, so they must exist when Start runs.
            hSetting.uSkyClouds2D = uSkyPro.instance.GetComponent<uSky.uSkyClouds2D>();
            hSetting.uSkySunLight = uSky.uSkySun.instance.SunLight;
            hSetting.uSkyMoonLight = uSky.uSkyMoon.instance.MoonLight;
            hSetting.uSkyLightShafts = Camera.main.GetComponent<uSky.uSkyLightShafts>();
            hSetting.uSkyFogGradient = Camera.main.GetComponent<uSky.uSkyFogGradient>();

            // The handles are stored in a static property, so every WeatherSetting shares them,
            // and any other WeatherController that runs InitSetting replaces them.
            WeatherSetting.Objects = hSetting;
            // Setup runs on the stored handles and prepares the cloud property block, so it must
            // follow this assignment and come before the initial transition.
            WeatherSetting.Objects.Setup();


            // Wind Setting.
            var hwSetting = new WindSetting.HandleObjects();

            // GetComponentInChildren also checks this object itself, and only the first WindZone
            // found is driven.
            hwSetting.windZone = this.GetComponentInChildren<WindZone>();

            // WindSetting.Objects must be assigned before the initial transition, which is called
            // with the current weather as both from and to at ratio 1 and so applies that preset
            // in full.
            WindSetting.Objects = hwSetting;


            // Initial transition.
            this.Transition( this.weather, this.weather, 1f );
        }

        /// <summary>
        /// 遷移を行います.
        /// </summary>
        /// <param name="from">遷移元.</param>
        /// <param name="to">遷移先.</param>
        /// <param name="time">遷移割合.</param>
        private void Transition( WeatherType from, WeatherType to, float time )
        {
            // 遷移元の設定を取得.
            WeatherSetting fromSetting = this.GetWeatherSetting( from );
            // 遷移先の設定を取得.
            WeatherSetting toSetting = this.GetWeatherSetting( to );

            // 天候に依存しない項目を遷移.
            WeatherSetting.Transition( fromSetting, toSetting, time );
            // 天候に依存する項目を遷移.
            WeatherSetting.TransitionWithWind( fromSetting, toSetting, from, to, time );


            // 遷移元の設定を取得.
            WindSetting fSetting = this.GetWindSetting( from );
            // 遷移先の設定を取得.
            WindSetting tSetting = this.GetWindSetting( to );

            // 天候に依存しない項目を遷移.
            WindSetting.Transition( fSetting, tSetting, time );
        }

        /// <summary>
        /// 天候の種類に適した設定を返却.
        /// </summary>
        /// <param name="weather">天候種.</param>
        /// <returns>天候設定.</returns>
        private WeatherSetting GetWeatherSetting( WeatherType weather )
        {
            // 初期値.
            WeatherSettingType type = WeatherSettingType.Sunny;

            // 曇ってるかどうか.
            if ( Weather.HasWeatherFlag( weather, WeatherFlags.Cloudy ) )
            {
                // Cloudy takes precedence: weather with both the Cloudy and Rainy flags uses the
                // Cloudy preset, and weather with neither flag uses Sunny.
                type = WeatherSettingType.Cloudy;
            }
            else
            {
                // 雨が降ってるかどうか.
                if ( Weather.HasWeatherFlag( weather, WeatherFlags.Rainy ) )
                {
                    type = WeatherSettingType.Rainy;
                }
            }

            // 返す.
            return this.weatherSettings[(int)type];
        }

        /// <summary>
        /// 天候の種類に適した風設定を返却.
        /// </summary>
        /// <param name="weather">天候種.</param>
        /// <returns>風設定.</returns>
        private WindSetting GetWindSetting( WeatherType weather )
        {
            // 初期値.
            WindSettingType type = WindSettingType.Normal;

            // 強風かどうか.
            if ( Weather.HasWeatherFlag( weather, WeatherFlags.StrongWind ) )
            {
                // Only the StrongWind flag affects this choice; the cloud and rain flags do not.
                type = WindSettingType.Strong;
            }

            // 返す.
            return this.windSettings[(int)type];
        }

        /// <summary>
        /// ウィンドウコールバック.
        /// </summary>
        /// <param name="windowID">ウィンドウID.</param>
        private void WindowCallback( int windowID )
        {
            // The toggle writes directly to updateWeather. The label shows the applied weather,
            // which stays the old one until a timed change commits.
            GUILayout.BeginHorizontal();
            {
                this.updateWeather = GUILayout.Toggle( this.updateWeather, "Update" );
                GUILayout.Label( this.weather.ToString() );
            }
            GUILayout.EndHorizontal();

            // Called with no rectangle, DragWindow lets any part of the window not used by a
            // control drag it.
            GUI.DragWindow();
        }

        #endregion
    }
}

/* EOF */
