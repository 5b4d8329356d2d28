/*
 * Each frame, Update steers three sound layers: the area music, a night ambience loop and a
 * weather loop. It skips this work while a load is running. StartAreaBGM only records a requested
 * area and a one-second wait, and Update counts that wait down before PlayStartAreaBGM starts the
 * music and records the area as current. During night hours the music is stopped, the night loop
 * starts, and the creature-cry volume rate fades out; at daybreak the same steps run in reverse.
 * Scene events clear the current area and skip one weather check, and loading the Title scene
 * resets all state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace BRIMELIN
{
    /// <summary>
    /// Reached through its singleton instance; all playback goes through the BGMPlayer and SEPlayer
    /// singletons.
    /// </summary>
    public class BGMManager : SingletonMonoBehaviour<BGMManager>
    {
        /// <summary>
        /// Each value except kNone maps to exactly one music key in GetKey; kNone means no area and
        /// no music.
        /// </summary>
        [Serializable]
        public enum Area
        {
            kNone = -1,

            // 庭
            kCafe,

            // フィールド
            kFieldPrairie,
            kFieldForest,
            kFieldPlateau,
            kFieldRockzone,
            kFieldHill,
            kFieldRiverSide,
            kFieldVolcano,
        }


        /// <summary>
        /// Passed unchanged to every BGM PlayLoop call.
        /// </summary>
        [SerializeField]
        private bool crossFade = false;

        /// <summary>
        /// Night hours come from the game clock. The field uses startNightTime and other scenes use
        /// startNightTimeCafe, and both end at endNightTime (see IsNightTime).
        /// </summary>
        [SerializeField]
        private int startNightTime = 21;
        [SerializeField]
        private int startNightTimeCafe = 22;
        [SerializeField]
        private int endNightTime = 6;

        /// <summary>
        /// requestArea is the latest request and currentArea is the area whose music was last
        /// started; they differ while a request is waiting.
        /// </summary>
        private Area currentArea = Area.kNone;
        private Area requestArea = Area.kNone;

        /// <summary>
        /// Seconds left before a pending request plays; StartAreaBGM sets it to playWaitTime.
        /// </summary>
        private float playRequestDelay = 0.0f;
        // リクエスト開始前の待機秒数
        private readonly float playWaitTime = 1.0f;

        /// <summary>
        /// While set, Update starts no music, and the weather and night loops are faded out.
        /// </summary>
        private bool isPause = false;
        /// <summary>
        /// Set by scene events so that the next Update skips one weather check.
        /// </summary>
        private bool isWeatherEnvUpdateSkip = false;
        // 敵の鳴き声SE用
        private float envCryAudioVolumeRate = 1.0f;
        /// <summary>
        /// Read-only view of the cry volume rate, kept between 0 and 1 by the fade coroutine and
        /// ResetParam.
        /// </summary>
        public float EnvCryAudioVolumeRate
        {
            get
            {
                return envCryAudioVolumeRate;
            }
        }

        /// <summary>
        /// Records which way the last fade went, so each night/day change starts a fade once and
        /// not on every frame.
        /// </summary>
        bool envCryAudioPlaying = true;

        /// <summary>
        /// Ramps the rate linearly over duration seconds, adding deltaTime once per frame. For
        /// example, with duration 4 and deltaTime 0.02, the ramp takes 200 frames and reaches
        /// 0.5 after 100 of them. If duration is zero the loop is skipped and the rate jumps to the
        /// end value.
        /// </summary>
        private IEnumerator EnvCryAudioVolumeFade(bool fadeIn, float duration)
        {
            if (fadeIn)
            {
                // フェードイン
                envCryAudioVolumeRate = 0.0f;

                float currentTime = 0f;
                while (duration > currentTime)
                {
                    currentTime += Time.deltaTime;
                    envCryAudioVolumeRate = Mathf.Clamp01(currentTime / duration);
                    yield return null;
                }

                // Pins the exact end value, because the last step may overshoot or the loop may
                // not run at all.
                envCryAudioVolumeRate = 1.0f;
            }
            else
            {
                // フェードアウト
                envCryAudioVolumeRate = 1.0f;

                float currentTime = 0f;
                while (duration > currentTime)
                {
                    currentTime += Time.deltaTime;
                    // Counts down from 1, for example (4 - 1) / 4 = 0.75 one second into a
                    // 4-second fade.
                    envCryAudioVolumeRate = Mathf.Clamp01((duration - currentTime) / duration);
                    yield return null;
                }

                envCryAudioVolumeRate = 0.0f;
            }

            yield break;
        }

        /// <summary>
        /// Clears both areas but not the countdown, so a pending delay finds the areas equal and
        /// plays nothing.
        /// </summary>
        public void ResetArea()
        {
            currentArea = Area.kNone;
            requestArea = Area.kNone;
        }

        /// <summary>
        /// Nothing plays here. Update counts playWaitTime down and then calls PlayStartAreaBGM. A
        /// new call restarts the wait, and the last requested area wins.
        /// </summary>
        public void StartAreaBGM(Area area)
        {
            requestArea = area;
            playRequestDelay = playWaitTime;
        }

        /// <summary>
        /// Update reads the flag on later frames to fade out the weather and night loops too.
        /// </summary>
        public void PauseBGM()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(0.5f);
            isPause = true;
        }

        /// <summary>
        /// Returns early if not paused. At night it only clears the flag and leaves the music off,
        /// so Update's night logic takes over. By day it replays currentArea, not requestArea.
        /// </summary>
        public void ResumeBGM()
        {
            if (!isPause)
            {
                return;
            }

            isPause = false;

            if (IsNightTime())
            {
                return;
            }

            BGMPlayer.Key key = GetKey(currentArea);
            if (key == BGMPlayer.Key.kNone)
            {
                return;
            }

            SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(
                key,
                crossFade, 0.5f, 0.7f);
        }

        /// <summary>
        /// Chooses one loop key from the rain and wind flags, in a field or cafe variant. Rain with
        /// wind gives stormy rain, rain alone gives rain, wind alone gives stormy, and neither
        /// gives none. Update calls it each frame with the current weather.
        /// </summary>
        public void CheckWeatherEnv(WeatherType next)
        {
            bool isField = SceneSequencer.IsInField();

            SEPlayer.Key targetPlayerSeKey = SEPlayer.Key.kNone;
            if (Weather.HasWeatherFlag(next, WeatherFlags.Rainy))
            {
                if (Weather.HasWeatherFlag(next, WeatherFlags.StrongWind))
                {
                    targetPlayerSeKey = isField ? SEPlayer.Key.kEnvWeatherRainAndWind : SEPlayer.Key.kEnvWeatherRainAndWindCafe;
                }
                else
                {
                    targetPlayerSeKey = isField ? SEPlayer.Key.kEnvWeatherRain : SEPlayer.Key.kEnvWeatherRainCafe;
                }
            }
            else if (Weather.HasWeatherFlag(next, WeatherFlags.StrongWind))
            {
                targetPlayerSeKey = isField ? SEPlayer.Key.kEnvWeatherWind : SEPlayer.Key.kEnvWeatherWindCafe;
            }

            // While paused the target becomes none, so any weather loop fades out.
            if (isPause)
            {
                targetPlayerSeKey = SEPlayer.Key.kNone;
            }
            float fadeSec = 1;

            SEPlayer.Key prevPlayerSeKey = SingletonMonoBehaviour<SEPlayer>.Instance.GetPlayingKey(
                SEPlayer.LoopChannel.kEnvironmentWeather);

            // Comparing with the key already playing on the channel stops the per-frame calls from
            // restarting the same loop.
            if (prevPlayerSeKey == targetPlayerSeKey)
            {
                return;
            }
            else if (targetPlayerSeKey == SEPlayer.Key.kNone)
            {
                if (prevPlayerSeKey != SEPlayer.Key.kNone)
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.Stop(
                        SEPlayer.LoopChannel.kEnvironmentWeather,
                        true, fadeSec);
                }
            }
            else
            {
                // A different target replaces whatever is on the channel, with a 1-second fade.
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(
                    SEPlayer.LoopChannel.kEnvironmentWeather,
                    targetPlayerSeKey, fadeSec);
            }

            prevPlayerSeKey = targetPlayerSeKey;
        }

        /// <summary>
        /// Commits requestArea. If the request equals the current area or has no key, nothing
        /// changes and currentArea keeps its old value. For example, after a kNone request while in
        /// kCafe, the countdown has already reached zero, so it does not call again.
        /// </summary>
        private void PlayStartAreaBGM()
        {
            if (currentArea == requestArea)
            {
                return;
            }

            BGMPlayer.Key key = GetKey(requestArea);
            if (key == BGMPlayer.Key.kNone)
            {
                return;
            }

            SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(
                key,
                crossFade, 0.5f, 0.7f);

            currentArea = requestArea;
        }

        /// <summary>
        /// kNone, and any value without a case, returns BGMPlayer.Key.kNone.
        /// </summary>
        private BGMPlayer.Key GetKey(Area area)
        {
            BGMPlayer.Key key = BGMPlayer.Key.kNone;
            switch (area)
            {
                case Area.kCafe: // 庭
                    key = BGMPlayer.Key.kBgmCafe;
                    break;

                case Area.kFieldPrairie:         // 平原
                    key = BGMPlayer.Key.kBgmFieldPrairie;
                    break;
                case Area.kFieldForest:       // 森
                    key = BGMPlayer.Key.kBgmFieldForest;
                    break;
                case Area.kFieldPlateau:       // 高原
                    key = BGMPlayer.Key.kBgmFieldPlateau;
                    break;
                case Area.kFieldRockzone:         // 岩地
                    key = BGMPlayer.Key.kBgmFieldRockzone;
                    break;
                case Area.kFieldHill:         // 丘
                    key = BGMPlayer.Key.kBgmFieldHill;
                    break;
                case Area.kFieldRiverSide:        // 川
                    key = BGMPlayer.Key.kBgmFieldRiverSide;
                    break;
                case Area.kFieldVolcano:       // 火山帯
                    key = BGMPlayer.Key.kBgmFieldVolcano;
                    break;
            }

            return key;
        }

        private void Update()
        {
            // Nothing is updated during either kind of load, not even the countdown or weather.
            if (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
            {
                return;
            }
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
            {
                return;
            }

            // During story conversations and event scenes, only the else branch runs, and it fades
            // out the night loop.
            if (!ConversationSequencer.IsStoryConversation &&
                !SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene)
            {
                // ストーリー会話ではない場合、BGMの再生制御を行う
                if (isPause == false)
                {
                    #region BGM

                    // At night, music that is playing is stopped over 2 seconds. By day, if
                    // nothing is playing and no request is pending, the current area's loop starts
                    // again, for example after night ends. The currentArea == requestArea check
                    // keeps this from pre-empting a waiting request.
                    if (SingletonMonoBehaviour<BGMPlayer>.Instance.IsPlaying())
                    {
                        if (IsNightTime())
                        {
                            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(2.0f);
                        }
                    }
                    else if (!IsNightTime())
                    {
                        if (currentArea == requestArea)
                        {
                            BGMPlayer.Key bgmKey = GetKey(currentArea);
                            if (bgmKey != BGMPlayer.Key.kNone)
                            {
                                SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(
                                    bgmKey,
                                    crossFade, 0.5f, 0.7f);
                            }
                        }
                    }
                    #endregion
                }

                #region SE 夜

                bool isEnvNightPlaying = SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(
                    SEPlayer.LoopChannel.kEnvironmentNight);
                SEPlayer.Key prevLoopKey = SingletonMonoBehaviour<SEPlayer>.Instance.GetPlayingKey(
                    SEPlayer.LoopChannel.kEnvironmentNight);

                // Stops the night loop at daybreak (4-second fade) or on pause (1-second fade),
                // and fades cry volume back in if it was faded out.
                if (isEnvNightPlaying)
                {
                    if (!IsNightTime() || isPause == true)
                    {
                        float fadeSec = 4; // 昼切り替え
                        if (isPause == true)
                        {
                            fadeSec = 1;
                        }
                        SingletonMonoBehaviour<SEPlayer>.Instance.Stop(SEPlayer.LoopChannel.kEnvironmentNight, true, fadeSec);
                        if (envCryAudioPlaying == false)
                        {
                            StartCoroutine(EnvCryAudioVolumeFade(true, 4.0f));
                            envCryAudioPlaying = true;
                        }
                    }
                }
                if (!IsNightTime() && envCryAudioPlaying == false)
                {
                    StartCoroutine(EnvCryAudioVolumeFade(true, 4.0f));
                    envCryAudioPlaying = true;
                }

                // At night the key depends on where the player is: the outdoor loop in the field,
                // the indoor loop elsewhere.
                SEPlayer.Key key = SEPlayer.Key.kNone;

                if (IsNightTime())
                {
                    if (SceneSequencer.IsInField())
                    {
                        key = SEPlayer.Key.kEnvironmentNight;
                    }
                    else
                    {
                        key = SEPlayer.Key.kEnvironmentNightIndoor;
                    }
                }

                // Starts the loop when none is playing, or switches it when the key changed, such
                // as moving between field and indoors at night. A fresh start fades in over 8
                // seconds and a switch over 1 second. Daytime and pause are excluded inside.
                if (!isEnvNightPlaying || (key != SEPlayer.Key.kNone && key != prevLoopKey))
                {
                    if (IsNightTime() == true && isPause == false)
                    {
                        float fadeSec = 8;
                        if (isEnvNightPlaying)
                        {
                            fadeSec = 1;
                        }
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoopFadeIn(
                        SEPlayer.LoopChannel.kEnvironmentNight, key, fadeSec, fadeSec);
                        if (envCryAudioPlaying == true)
                        {
                            StartCoroutine(EnvCryAudioVolumeFade(false, 4.0f));
                            envCryAudioPlaying = false;
                        }
                    }
                }
                #endregion SE
            }
            else
            {
                // Uses the same 1-second fade as a pause.
                bool isEnvNightPlaying = SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(
                    SEPlayer.LoopChannel.kEnvironmentNight);

                if (isEnvNightPlaying)
                {
                    float fadeSec = 1;
                    SingletonMonoBehaviour<SEPlayer>.Instance.Stop(SEPlayer.LoopChannel.kEnvironmentNight, true, fadeSec);
                }
            }

            #region
            // BGMエリア再生リクエスト待機カウント
            if (playRequestDelay > 0.0f && currentArea != requestArea && !IsNightTime() && !isPause)
            {
                // The countdown only runs while a different area is requested and it is daytime,
                // so at night it holds. For example, 1.0 seconds at 0.016 seconds per frame plays
                // after about 63 frames.
                playRequestDelay -= Time.deltaTime;
                if (playRequestDelay <= 0.0f)
                {
                    PlayStartAreaBGM();
                }
            }
            #endregion

            #region 天気環境音


            // The current weather is checked every frame, except on the one frame after a scene
            // event.
            if (!isWeatherEnvUpdateSkip)
            {
                WeatherType currentType = SingletonMonoBehaviour<Weather>.Instance.CurrentWeather;
                CheckWeatherEnv(currentType);
            }
            else
            {
                // Clearing the flag here makes the skip last exactly one frame.
                isWeatherEnvUpdateSkip = false;
            }
            #endregion
        }

        private void Start()
        {
            // OnDestroy removes the same handlers, so the events do not call into a destroyed
            // instance.
            SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
            SceneSequencer.OnAfterLoadScene += OnAfterLoadScene;
        }

        private void OnDestroy()
        {
            SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
            SceneSequencer.OnAfterLoadScene -= OnAfterLoadScene;
        }

        /// <summary>
        /// Leaving Field or Cafe01 clears currentArea, so a later request for the same area plays
        /// again and is not ignored as already current.
        /// </summary>
        private void OnSceneUnloaded(Scene scene)
        {
            isWeatherEnvUpdateSkip = true;

            if (IsFieldOrCafe(scene))
            {
                currentArea = Area.kNone;
            }
        }

        /// <summary>
        /// Only a load of the Title scene resets all state.
        /// </summary>
        private void OnAfterLoadScene(Scene scene)
        {
            isWeatherEnvUpdateSkip = true;

            if (scene.name == "Title")
            {
                ResetParam();
            }
        }

        private bool IsFieldOrCafe(Scene scene)
        {
            bool isField = scene.name == "Field" || scene.name == "Cafe01";
            return isField;
        }

        /// <summary>
        /// Compares the whole hour, and uses OR so the night range wraps past midnight. With the
        /// defaults, hour 22 is night in both the field and other scenes, hour 21 is night only in
        /// the field, hour 5 is night and hour 6 is day.
        /// </summary>
        private bool IsNightTime()
        {
            int currentTime = (int)SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Hours;

            if (SceneSequencer.IsInField())
            {
                return (currentTime >= startNightTime || currentTime < endNightTime);
            }
            else
            {
                return (currentTime >= startNightTimeCafe || currentTime < endNightTime);
            }
        }

        /// <summary>
        /// Returns every field to its initial value, including the cry fade state.
        /// </summary>
        private void ResetParam()
        {
            currentArea = Area.kNone;
            requestArea = Area.kNone;

            playRequestDelay = 0.0f;

            isPause = false;
            isWeatherEnvUpdateSkip = false;
            StopAllCoroutines();
            envCryAudioVolumeRate = 1.0f;
            envCryAudioPlaying = true;
        }
    }
}
