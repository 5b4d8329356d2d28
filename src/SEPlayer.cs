/*
 * Plays the game's sound effects through child AudioSources: one-shot channels (Channel) and
 * looping channels (LoopChannel). Clips are loaded on demand from the "audios/se" asset bundle,
 * falling back to "audios/nonplayablese". They are cached either by Key index in audioClips, with
 * names taken from SoundFileName, or by file name in simpleAudioClips. Each play method builds a
 * file name, loads it through LoadAudioClip and then plays it. Every frame, Update copies the
 * master levels from OptionInfo, recomputes each source's volume (loop sources also multiplied by
 * a fade rate that the fade coroutines animate) and sets pitch from Time.timeScale. Start must run
 * before any play call because it creates the sources, and SceneSequencer callbacks reset the
 * volume scales and unload clips that are not in the preload lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRIMELIN;
using BRIMELIN.Framework.Option;

namespace BRIMELIN
{
    /// <summary>
    /// Singleton that owns every sound-effect AudioSource it creates; callers pick a channel, or
    /// pass their own AudioSource and use a channel only to choose the volume.
    /// </summary>
    public class SEPlayer : SingletonMonoBehaviour<SEPlayer>
    {
        // チャンネル
        public enum Channel
        {
            // スタンダード
            kStandard = 0,
            // イベント用
            kEvent01,               // 0:エンディング中等のボイスメインのシーンに使用
            kEvent02,
            /// <summary>
            /// The two EventEnv channels take the environment volume (EnvMasterVolume times
            /// EnvVolumeScale) instead of the SE volume, as decided in GetVolume.
            /// </summary>
            kEventEnv01,
            kEventEnv02,
            /// <summary>
            /// Both SE2 channels are scaled by SE2VolumeScale rather than SEVolumeScale.
            /// </summary>
            kSE2Event01,               // 1:チャレンジモードで使用
            kSE2Event02,

            /// <summary>
            /// kNum is the channel count and sizes audioSources, so a new channel must go before
            /// it, and GetVolume decides whether it follows the environment, SE2 or SE volume.
            /// </summary>
            kNum,
        }

        // ループチャンネル
        public enum LoopChannel
        {
            // スタンダード
            kStandard = 0,

            // イベント用
            kEvent01,
            kEvent02,
            kEvent03,
            kEventEnv01,
            kEventEnv02,
            /// <summary>
            /// Sea, weather and night loops use the environment volume together with the EventEnv
            /// loops, and StopAndUnloadAudioClip leaves these three playing across scene changes.
            /// </summary>
            kEnvironmentSea,        // 環境音（海）
            kEnvironmentWeather,    // 環境音（天気）             
            kTutorialArrow,         // チュートリアル矢印
            kSE2Event01,
            kSE2Event02,        
            kEnvironmentNight,      //夜

            /// <summary>
            /// Sizes loopAudioSources, loopAudioVolumeFadeRate and loopPlayCount, so each loop
            /// channel has its own source, fade rate and play counter.
            /// </summary>
            kNum,
        }

        // 効果音
        public enum Key
        {
            /// <summary>
            /// Each Key value indexes both audioClips and SoundFileName, so this order must match
            /// the file-name array entry for entry; kNone pairs with the empty name and is what
            /// GetPlayingKey returns when nothing matches.
            /// </summary>
            kNone,
            kPlayNotes,                 //音符演出
            kOpenMenu,                 //メニュー開く    
            kCloseMenu,                //メニュー閉じる
            kDecideMenuContents,       //メニュー決定  
            kCancelMenuContents,       //メニューキャンセル 
            kMoveMenuCursor,           //カーソル移動
            kCookActionResult,         //料理アクション完了
            kFieldPush,                 //忍者スキル「壁押す」「岩押す」
            kFieldPush_b,               //坑道「チビのウォールキック」
            kFieldBreak,                //ドラゴニアン パイロキネシス（黒）
            kFieldFishing,              //ドラゴニアン フィッシング（黄）
            kFieldMowing,               //ドラゴニアン 草刈り（緑）
            kFieldGet,                  //ドラゴニアン ハント（紫）
            kFieldMeat,                 //ドラゴニアン グラバー（赤）
            kFieldrFuit,                //ドラゴニアン シェイク（青）
            kMotionJump,                //モーション ジャンプ
            kMotionLanding,             //モーション 着地
            kDragonJumpYoung,           //ドラゴン ジャンプ（若年）
            kDragonJumpAdult,           //ドラゴン ジャンプ（成年）
            kMotionWhistleBoy,          //口笛（男の子）
            kMotionWhistleGirl,         //口笛（女の子）
            kMotionPick,                //モーション 草刈り・草取り
            kMotionShakeTree,           //モーション 木をゆらす
            kMotionThrow,               //モーション 投げる（鳥笛・餌）
            kMotionFishing,             //モーション 釣り（投げる）
            kMotionDuringFishing,       //モーション 釣り中（待つ）
            kDragonFlap,                //ドラゴン 羽ばたき
            kDragonFlap_b,              //ドラゴガール 「フルフル」
            kDragonWindNoise,           //ドラゴン 飛行中の風切り音
            kDragonDiveYoung,           //ドラゴン 上昇開始（若年）
            kDragonDiveAdult,           //ドラゴン 上昇開始（成年）
            kDragonDiveYoung_out,       //ドラゴン 降下開始（若年）
            kDragonDiveAdult_out,       //ドラゴン 降下開始（成年）
            kCafeDoorOpen,              //ドアを開く
            kCafeElevetor,              //エレベータ移動開始
            kCafeLadder,                //梯子を登る・降りる
            kEnvSea,                    //環境音（海）
            kEnvWeatherWind,            //環境音（天気：強風）
            kEnvWeatherRain,            //環境音（天気：雨）
            kEnvWeatherRainAndWind,     //環境音（天気：雨と風）
            kCookBake,                  //焼き用鍋
            kCookStew,                  //煮込み用鍋
            kCafeOrderGet,              //カフェ ご飯を取る
            kCafeOrderPut,              //カフェ ご飯を置く
            kCafeCookingGet,            //カフェ 出来た料理を取る
            kCafeCookingPut,            //カフェ 出来た料理を置く
            kCafeSettleGet,             //カフェ 会計（ゲット）
            kCafeSettlePut,             //カフェ 会計（丸投げ）
            kCafeElevetorNoblank,       //エレベータ移動開始（ブランク無し）
            kEnvWeatherWindCafe,        //環境音（天気：強風）
            kEnvWeatherRainCafe,        //環境音（天気：雨）
            kEnvWeatherRainAndWindCafe, //環境音（天気：雨と風）
            kEnvironmentNight,          //フィールド　夜　
            kEnvironmentNightIndoor,    //家屋内　夜
            kFieldDustsmoke,            //ドラゴン　爆弾
            kDragonLandingYoung,        //ドラゴン 着陸（若年）
            kDragonLandingAdult,        //ドラゴン 着陸（成年）
            kFieldRecipePiece,          //レシピ「かけら」DLC取得時
            kFieldRecipeAll,            //レシピ「プロが作った最高の料理」DLC取得時
            kCafeOrderIconOpen,         //カフェ ぎようよう紙開く
            kCafeOrderIconClose,        //カフェ ぎようよう紙閉じる
            kDragonRising,              //ドラゴン 餌を見つけて浮上する
            kCafeCookingDone,           //カフェ 料理作業完了ハンディ出た時
            kCafeOrderMemo,             //カフェ ドラゴニアン　新メニュー発見」
            /// <summary>
            /// Sizes audioClips; adding a key means adding its file name at the same position in
            /// SoundFileName.
            /// </summary>
            kNum,
        }

        // フットステップのキャラクター
        public enum FootStepCharaType
        {
            /// <summary>
            /// Chooses the character segment of the footstep file name in PlayFootSteps.
            /// </summary>
            kChara01,       // ittan
            kChara02,       // dan
            /// <summary>
            /// kDragon01 and kDragon02 are handled as kDragonFollow, so their names get neither the
            /// weather nor the ground segment.
            /// </summary>
            kDragon01,      // dra1~3
            kDragon02,      // dra4, dra5
            kDragon03,      // dra6
            kDragon04,      // dra7
            kDragonFollow,  // ドラゴン追従要素
        }

        // フットステップの足場
        public enum FootStepGroundType
        {
            /// <summary>
            /// The ground value appends Stone, Road, Grass or Sand to the footstep name, but only
            /// for characters other than the follow type.
            /// </summary>
            kStone,     // 石畳
            kRoad,      // 道
            kGrass,     // 草原
            kSand,      // 砂浜
        }

        // ドラゴモーションSE
        public enum DragonMotionSE
        {
            /// <summary>
            /// PlayDragonMotionSE maps each value to a base name such as "DragonSleep" and then
            /// appends the dragon's phase.
            /// </summary>
            kSleep,     // 寝る
            kWakeUp,    // 起きる
            kEat,       // 食べる
            kTackle,    // 体当たり
            kSmash,     // 破壊する
            kCall,      // 鳴声
            kJoy,       // 喜び
            kAngry,     // 怒り
            kSad,       // 悲しみ
        }

        // AudioClipのファイル名
        private readonly string[] SoundFileName =
        {
            string.Empty,
            //木琴音符
            "CookTap",
            //メニュー関係
            "UiMenu",
            "UiDelete",
            "UiOk",
            "UiCancel",
            "UiSelect",
            "JingleCookResult",

            "FieldPush",
            "FieldPush_b",
            "FieldBreak",
            "FieldFishing",
            "FieldMowing",
            "FieldGet",
            "FieldMeat",
            "FieldrFuit",

            "MotionJamp",
            "MotionLanding",

            "DragonJampYoung",
            "DragonJampAdult",

            "MotionWhistleBoy",
            "MotionWhistleGirl",
            "MotionPick",
            "MotionShakeTree",
            "MotionThrow",
            "MotionFishing",
            "MotionDuringFishing",

            "DragonFlap",
            "DragonFlap_b",
            "DragonWindNoise",

            "DragonDiveYoung",
            "DragonDiveAdult",
            "DragonDiveYoung_out",
            "DragonDiveAdult_out",

            "CafeDoorOpen",
            "CafeElevetor",
            "CafeLadder",

            "EnvironmentSea_b",

            "WeatherWind",
            "WeatherRain",
            "WeatherRainAndWind",

            "CookBake",
            "CookStew",
            "CafeOrderGet",
            "CafeOrderPut",

            "CafeCookingGet",
            "CafeCookingPut",

            "CafeSettleGet",
            "CafeSettlePut",
            "CafeElevetorNoblank",

            "WeatherWind_Cafe",
            "WeatherRain_Cafe",
            "WeatherRainAndWind_Cafe",

            "EnvironmentNight",
            "EnvironmentNightIndoor",

            "FieldDustsmoke",
    
            "DragonLandingYoung",
            "DragonLandingAdult",

            "FieldRecipePiece",
            "FieldRecipeAll",

            "CafeOrderIconOpen",
            "CafeOrderIconClose",

            "DragonRising",

            "CafeCookingDone",
            "CafeOrderMemo",
        };

        // オーディオソース
        private AudioSource[] audioSources = new AudioSource[(int)Channel.kNum];
        /// <summary>
        /// One looping source per LoopChannel, created in Start as children of this object, like
        /// the one-shot sources in audioSources.
        /// </summary>
        private AudioSource[] loopAudioSources = new AudioSource[(int)LoopChannel.kNum];
        /// <summary>
        /// Per-loop multiplier in 0..1 that UpdateVolume applies on top of the channel volume; the
        /// fade coroutines animate it, and a plain PlayLoop resets it to 1.
        /// </summary>
        private float[] loopAudioVolumeFadeRate = new float[(int)LoopChannel.kNum];
        /// <summary>
        /// Play generation per loop channel: CancelLoopFadeout raises it, and a running Fadeout
        /// that sees the change quits without stopping the source, so a loop started mid-fade is
        /// not cut off.
        /// </summary>
        private int[] loopPlayCount = new int[(int)LoopChannel.kNum];
        // オーディオクリップ
        private AudioClip[] audioClips = new AudioClip[(int)Key.kNum];
        // オーディオクリップ
        private Dictionary<string, AudioClip> simpleAudioClips = new Dictionary<string, AudioClip>();
        // オーディオクリップ
        private Dictionary<string, AudioClip> envAudioClips = new Dictionary<string, AudioClip>();
        // AssetBundle
        private AssetBundleReference assetBundleReference;
        /// <summary>
        /// Second bundle, loaded only when a clip is missing from "audios/se"; neither this
        /// reference nor assetBundleReference is released anywhere in this class.
        /// </summary>
        private AssetBundleReference assetBundleReferenceNonPlayable;
        /// <summary>
        /// Environment bundle reference, loaded lazily by LoadAssetBundleReferenceEnv and disposed
        /// and nulled when a field or cafe scene unloads or when scenes have started.
        /// </summary>
        private AssetBundleReference assetBundleReferenceEnv;

        /// <summary>
        /// Nothing in this class adds entries; StopAndUnloadAudioClip unloads and removes them.
        /// </summary>
        public Dictionary<string, AudioClip> EnvAudioClips
        {
            get { return envAudioClips; }
        }

        /// <summary>
        /// Returns the cached environment bundle and loads it on the first call. The name argument
        /// is used only when nothing is cached, so a different name on a later call still gets the
        /// first bundle until it is disposed.
        /// </summary>
        public AssetBundleReference LoadAssetBundleReferenceEnv(string assetBundleName)
        {
            if (assetBundleReferenceEnv == null)
            {
                assetBundleReferenceEnv = AssetBundleRepository.Instance.Load(assetBundleName, true);
            }
            return assetBundleReferenceEnv;
        }

        /// <summary>
        /// Master SE level; Update overwrites it every frame from OptionInfo.SEVolume, so a value
        /// set elsewhere lasts at most until the next frame.
        /// </summary>
        public float SEMasterVolume
        {
            set
            {
                if (seMasterVolume != value)
                {
                    seMasterVolume = value;
                }
            }

            get
            {
                return seMasterVolume;
            }
        }
        /// <summary>
        /// Master level for the environment channels, copied every frame in Update from the
        /// BGMVolume option.
        /// </summary>
        public float EnvMasterVolume
        {
            set
            {
                if (envMasterVolume != value)
                {
                    envMasterVolume = value;
                }
            }

            get
            {
                return envMasterVolume;
            }
        }

        /// <summary>
        /// Per-scene multiplier for the standard and event SE channels; OnBeforeLoadScene resets it
        /// to 1 before each scene load.
        /// </summary>
        public float SEVolumeScale
        {
            set
            {
                if (seVolumeScale != value)
                {
                    seVolumeScale = value;
                }
            }

            get
            {
                return seVolumeScale;
            }
        }

        /// <summary>
        /// Multiplier for the SE2 channels, combined with the SE master level and also reset to 1
        /// on scene load.
        /// </summary>
        public float SE2VolumeScale
        {
            set
            {
                if (se2VolumeScale != value)
                {
                    se2VolumeScale = value;
                }
            }

            get
            {
                return se2VolumeScale;
            }
        }

        /// <summary>
        /// Multiplier for the environment channels, combined with EnvMasterVolume and reset to 1 on
        /// scene load.
        /// </summary>
        public float EnvVolumeScale
        {
            set
            {
                if (envVolumeScale != value)
                {
                    envVolumeScale = value;
                }
            }

            get
            {
                return envVolumeScale;
            }
        }

        /// <summary>
        /// Every level starts at full volume; Update replaces both masters on the first frame.
        /// </summary>
        private float seMasterVolume = 1.0f;
        private float envMasterVolume = 1.0f;
        private float seVolumeScale = 1.0f;
        private float se2VolumeScale = 1.0f;
        private float envVolumeScale = 1.0f;

        /// <summary>
        /// Picks which master and scale apply: EventEnv channels use the environment pair, SE2
        /// channels use the SE master with SE2VolumeScale, and the rest use the SE pair. For
        /// example, SEMasterVolume 0.8 and SE2VolumeScale 0.5 give 0.4 for kSE2Event01.
        /// </summary>
        private float GetVolume(Channel channel)
        {
            if (channel == Channel.kEventEnv01 ||
                channel == Channel.kEventEnv02)
            {
                return EnvMasterVolume * EnvVolumeScale;
            }
            else if (channel == Channel.kSE2Event01 ||
                    channel == Channel.kSE2Event02)
            {
                return SEMasterVolume * SE2VolumeScale;
            }
            else
            {
                return SEMasterVolume * SEVolumeScale;
            }
        }

        /// <summary>
        /// Same split for loop channels, with the sea, weather and night loops also on the
        /// environment pair; kTutorialArrow and the kEvent loops fall through to the SE pair.
        /// </summary>
        private float GetVolume(LoopChannel channel)
        {
            if (channel == LoopChannel.kEventEnv01 ||
                channel == LoopChannel.kEventEnv02 ||
                channel == LoopChannel.kEnvironmentSea ||
                channel == LoopChannel.kEnvironmentWeather ||        
                channel == LoopChannel.kEnvironmentNight)
            {
                return EnvMasterVolume * EnvVolumeScale;
            }
            else if (channel == LoopChannel.kSE2Event01 ||
                     channel == LoopChannel.kSE2Event02)
            {
                return SEMasterVolume * SE2VolumeScale;
            }
            else 
            {
                return SEMasterVolume * SEVolumeScale;
            }
        }

        /// <summary>
        /// Runs every frame from Update, so a volume set directly on a source by PlayOneShot or
        /// PlayLoop is replaced here by the next frame. Loop sources get channel volume times fade
        /// rate, so 0.8 × 0.25 gives 0.2 during a fade.
        /// </summary>
        private void UpdateVolume()
        {
            for (int i = 0; i < (int)Channel.kNum; i++)
            {
                audioSources[i].volume = GetVolume((Channel)i);
            }
            for (int i = 0; i < (int)LoopChannel.kNum; i++)
            {
                loopAudioSources[i].volume = GetVolume((LoopChannel)i) * loopAudioVolumeFadeRate[i];
            }
        }

        // オーディオソースのピッチ調整(ゲーム周りのスピード調整用)
        private void UpdatePitch()
        {
            for (int i = 0; i < (int)Channel.kNum; i++)
            {
                // Pitch follows Time.timeScale only when the game speeds up: timeScale 2 gives
                // pitch 2, while 0.5 or 0 leaves pitch at 1.
                audioSources[i].pitch = Time.timeScale > 1.0f ? Time.timeScale : 1.0f;
            }
            for (int i = 0; i < (int)LoopChannel.kNum; i++)
            {
                loopAudioSources[i].pitch = Time.timeScale > 1.0f ? Time.timeScale : 1.0f;
            }
        }

        /// <summary>
        /// Fades a loop toward silence and then stops it. audioStopRequests holds the hash of each
        /// source with a fade in flight, so a second Stop on the same source returns at once
        /// instead of running two fades. A negative index skips the fade and stops right away. The
        /// rate falls linearly from its starting value, so duration 0.5 and start 1 give 0.8 after
        /// 0.1 s; unscaled time keeps the fade running while timeScale is 0.
        /// </summary>
        IEnumerator Fadeout(float duration, AudioSource audioSource, int loopAudioFadeRateIdx)
        {
            int hash = audioSource.GetHashCode();
            if (audioStopRequests.Contains(hash))
            {
                yield break;
            }
            audioStopRequests.Add(hash);

            if (loopAudioFadeRateIdx >= 0)
            {
                float currentTime = 0.0f;
                float firstVol = loopAudioVolumeFadeRate[loopAudioFadeRateIdx];
                int playCount = loopPlayCount[loopAudioFadeRateIdx];
                while (duration > currentTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
                    yield return null;
                    // A changed play count means a new loop has started on this channel, so the
                    // coroutine leaves without stopping it; CancelLoopFadeout has already removed
                    // the hash.
                    if (loopPlayCount[loopAudioFadeRateIdx] != playCount)
                    {
                        yield break;
                    }
                }
            }
            // Reached only when the fade ran to its end or was skipped; releasing the hash lets
            // later Stop calls fade this source again.
            audioSource.Stop();

            audioStopRequests.Remove(hash);

            yield break;
        }

        /// <summary>
        /// Starts the new clip at once, then raises the fade rate from 0 to 1 over duration in
        /// unscaled time. The final assignment of 1 also covers a zero duration, where the loop
        /// body never runs.
        /// </summary>
        IEnumerator Fadein(float duration, AudioSource audioSource, AudioClip nextClip, int loopAudioFadeRateIdx)
        {
            audioSource.clip = nextClip;
            audioSource.Play();

            if (loopAudioFadeRateIdx >= 0)
            {
                // The rate is zeroed before the first frame so UpdateVolume does not apply the
                // previous full level to the new clip.
                loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = 0f;
                float currentTime = 0.0f;
                while (duration > currentTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = Mathf.Clamp01(currentTime / duration);
                    yield return null;
                }
                loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = 1f;
            }
            yield break;
        }

        /// <summary>
        /// Cross-fades a playing loop to a new clip on the same source. The rate falls from its
        /// current value to 0 over fadeOutDuration, the source stops and switches clip, then the
        /// rate climbs back to 1 over fadeInDuration. Unlike Fadeout, it does not check
        /// loopPlayCount or audioStopRequests.
        /// </summary>
        IEnumerator FadeStopAndPlay(float fadeInDuration, float fadeOutDuration, AudioSource audioSource, AudioClip nextClip, int loopAudioFadeRateIdx)
        {
            if (loopAudioFadeRateIdx >= 0)
            {
                float currentTime = 0.0f;
                float firstVol = loopAudioVolumeFadeRate[loopAudioFadeRateIdx];
                while (fadeOutDuration > currentTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = Mathf.Clamp01(firstVol * (fadeOutDuration - currentTime) / fadeOutDuration);
                    yield return null;
                }
            }
            // With a negative index there is no fade on either side, so the switch happens within
            // this call.
            audioSource.Stop();

            audioSource.clip = nextClip;
            audioSource.Play();

            if (loopAudioFadeRateIdx >= 0)
            {
                float currentTime = 0.0f;
                while (fadeInDuration > currentTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = Mathf.Clamp01(currentTime / fadeInDuration);
                    yield return null;
                }
                loopAudioVolumeFadeRate[loopAudioFadeRateIdx] = 1f;
            }
            yield break;
        }

        // ランダムバージョンの効果音の再生
        public void RandomVersionSE(Channel channel, string fileName, int rangeMax = 5)
        {
            // Plays on the channel's own source, so the volume comes from that same channel.
            RandomVersionSE(audioSources[(int)channel], channel, fileName, rangeMax);
        }

        // ランダムバージョンの効果音の再生
        public void RandomVersionSE(AudioSource audioSource, Channel channel, string fileName, int rangeMax = 5)
        {
            string versionFileName = fileName;
            // Random.Range with ints excludes the upper bound, so the default rangeMax of 5 picks
            // one of _a to _e; a name "Foo" with a roll of 2 becomes "Foo_c". Only rolls 0 to 9
            // have a suffix, so a rangeMax above 10 can produce the bare name.
            switch (Random.Range(0, rangeMax))
            {
                case 0:
                    versionFileName += "_a";
                    break;

                case 1:
                    versionFileName += "_b";
                    break;

                case 2:
                    versionFileName += "_c";
                    break;

                case 3:
                    versionFileName += "_d";
                    break;

                case 4:
                    versionFileName += "_e";
                    break;

                case 5:
                    versionFileName += "_f";
                    break;

                case 6:
                    versionFileName += "_g";
                    break;

                case 7:
                    versionFileName += "_h";
                    break;

                case 8:
                    versionFileName += "_i";
                    break;

                case 9:
                    versionFileName += "_j";
                    break;
            }

            // PlayOneShot skips playback when the chosen variant is not among the cached clips.
            PlayOneShot(audioSource, channel, versionFileName);
        }


        /// <summary>
        /// Suffixes _a to _j cover indices 0 to 9, so 10 is the first index rejected.
        /// </summary>
        private readonly int indexVersionSEMax = 10;
        // バージョン指定の効果音の再生
        public bool IndexVersionSE(Channel channel, string fileName, int index)
        {
            return IndexVersionSE(audioSources[(int)channel], channel, fileName, index);
        }
        // バージョン指定の効果音の再生
        public bool IndexVersionSE(AudioSource audioSource, Channel channel, string fileName, int index)
        {
            string versionFileName = fileName;

            // An index of 10 or more is rejected before any load, so nothing is loaded or played.
            // A negative index passes this check and, matching no case, loads the bare file name.
            if (index >= indexVersionSEMax)
            {
                //重すぎたので注意、一応サウンド関係ないように処理
                return false;
            }

            switch (index)
            {
                case 0:
                    versionFileName += "_a";
                    break;

                case 1:
                    versionFileName += "_b";
                    break;

                case 2:
                    versionFileName += "_c";
                    break;

                case 3:
                    versionFileName += "_d";
                    break;

                case 4:
                    versionFileName += "_e";
                    break;

                case 5:
                    versionFileName += "_f";
                    break;

                case 6:
                    versionFileName += "_g";
                    break;

                case 7:
                    versionFileName += "_h";
                    break;

                case 8:
                    versionFileName += "_i";
                    break;

                case 9:
                    versionFileName += "_j";
                    break;
            }
            
            //存在チェック
            bool contains = LoadAudioClip(versionFileName);

            // LoadAudioClip starts the load and reports whether the clip is cached right after.
            // StartCoroutine runs the loader up to its first yield at once, so a clip found in a
            // bundle is already cached here unless the AssetBundleRepository instance does not
            // exist yet. False means the variant was not found or is still waiting, and no sound
            // plays.
            if (!contains)
            {
                return false;
            }
                
            // For example, fileName "Foo" with index 2 plays "Foo_c" and returns true.
            PlayOneShot(audioSource, channel, versionFileName);

            return true;
        }

		// フットステップの再生
		public void PlayFootSteps(FootStepCharaType chara, FootStepGroundType ground, bool isRainy)
        {
            // Footsteps on this overload always use the standard channel's source and volume.
            PlayFootSteps(audioSources[(int)Channel.kStandard], Channel.kStandard, chara, ground, isRainy);
        }

        // フットステップの再生
        public void PlayFootSteps(AudioSource audioSource, Channel channel, FootStepCharaType chara, FootStepGroundType ground, bool isRainy)
        {
			// ファイル名
            string filename = "FootSteps";

            // The name is built in parts: "FootSteps", then character, weather, ground and a
            // random variant. For example, kChara01 when rainy on kGrass with a roll of 2 gives
            // "FootStepsBoyRainyGrass_c", and kDragon03 in sun on stone gives, for example,
            // "FootStepsDragonYoungSunnyStone_a".
            switch (chara)
            {
                case FootStepCharaType.kChara01:
                    filename += "Boy";
                    break;
                case FootStepCharaType.kChara02:
                    filename += "Girl";
                    break;
                case FootStepCharaType.kDragon01:
                    filename += "DragonFollow";
                    break;
                case FootStepCharaType.kDragon02:
                    filename += "DragonFollow";
                    break;
                case FootStepCharaType.kDragon03:
                    filename += "DragonYoung";
                    break;
                case FootStepCharaType.kDragon04:
                    filename += "DragonLast";
                    break;
                case FootStepCharaType.kDragonFollow:
                    filename += "DragonFollow";
                    break;
            }

            // kDragon01 and kDragon02 already got the follow name above; remapping them makes the
            // checks below skip the weather and ground parts, giving for example
            // "FootStepsDragonFollow_d".
            if (chara == FootStepCharaType.kDragon01 ||
                chara == FootStepCharaType.kDragon02)
            {
                chara = FootStepCharaType.kDragonFollow;
            }

            // 天気の要素の挿入不要であるか確認
            bool insertionOfWeatherFactor = true;
            if(chara == FootStepCharaType.kDragonFollow)
            {
                insertionOfWeatherFactor = false;
            }
            if (insertionOfWeatherFactor)
            {
                // 天気別の要素を挿入
                if (isRainy)
                {
                    filename += "Rainy";
                }
                else
                {
                    filename += "Sunny";
                }
            }

            // 足場の要素の挿入不要であるか確認
            bool insertionOfGroundFactor = true;
            if (chara == FootStepCharaType.kDragonFollow)
            {
                insertionOfGroundFactor = false;
            }
            if (insertionOfGroundFactor)
            {
                // 足場別の要素を挿入
                switch (ground)
                {
                    case FootStepGroundType.kStone:
                        filename += "Stone";
                        break;
                    case FootStepGroundType.kRoad:
                        filename += "Road";
                        break;
                    case FootStepGroundType.kGrass:
                        filename += "Grass";
                        break;
                    case FootStepGroundType.kSand:
                        filename += "Sand";
                        break;
                }
            }

            // Five variants, _a to _e, because Random.Range excludes 5.
            switch (Random.Range(0, 5))
            {
                case 0:
                    filename += "_a";
                    break;

                case 1:
                    filename += "_b";
                    break;

                case 2:
                    filename += "_c";
                    break;

                case 3:
                    filename += "_d";
                    break;

                case 4:
                    filename += "_e";
                    break;
            }

            PlayOneShot(audioSource, channel, filename);
        }

        // ドラゴンのモーションSEを再生
        public void PlayDragonMotionSE(DragonMotionSE type, DragonStatus.DragonPhase phase)
        {
            // Dragon motion sounds on this overload use the standard channel.
            PlayDragonMotionSE(audioSources[(int)Channel.kStandard], Channel.kStandard, type, phase);
        }

        // ドラゴンのモーションSEを再生
        public void PlayDragonMotionSE(AudioSource audioSource, Channel channel, DragonMotionSE type, DragonStatus.DragonPhase phase)
        {
            string playSEName = string.Empty;

            switch (type)
            {
                case DragonMotionSE.kSleep:
                    playSEName = "DragonSleep";
                    break;
                case DragonMotionSE.kWakeUp:
                    playSEName = "DragonWakeUp";
                    break;
                case DragonMotionSE.kEat:
                    playSEName = "DragonEat";
                    break;
                case DragonMotionSE.kTackle:
                    playSEName = "DragonHit";
                    break;
                case DragonMotionSE.kSmash:
                    playSEName = "DragonSmash";
                    break;
                case DragonMotionSE.kCall:
                    playSEName = "DragonCry";
                    break;
                case DragonMotionSE.kJoy:
                    playSEName = "DragonJoy";
                    break;
                case DragonMotionSE.kAngry:
                    playSEName = "DragonAngry";
                    break;
                case DragonMotionSE.kSad:
                    playSEName = "Dragonsad";
                    break;
                default:
                    break;
            }

            // The name stays empty only for a value outside DragonMotionSE, such as a cast
            // integer, which ends the call without sound.
            if (playSEName == string.Empty)
            {
                return;
            }

            // The phase is appended as a suffix, so kCall for a Young dragon plays
            // "DragonCryYoung"; a phase not listed here leaves the bare base name.
            switch (phase)
            {
                case DragonStatus.DragonPhase.Baby:
                    playSEName += "Baby";
                    break;
                case DragonStatus.DragonPhase.Boy:
                    playSEName += "Boy";
                    break;
                case DragonStatus.DragonPhase.Young:
                    playSEName += "Young";
                    break;
                case DragonStatus.DragonPhase.Adult:
                    playSEName += "Adult";
                    break;
            }

            // 再生する
            PlayOneShot(audioSource, channel, playSEName);
        }

        // 効果音の再生
        public void PlayOneShot(Channel channel, Key key)
        {
            // Uses the channel's shared source, so overlapping one-shots on one channel play
            // together on one AudioSource.
            PlayOneShot(audioSources[(int)channel], channel, key);
        }

        // オーディオソースを指定する効果音の再生
        public void PlayOneShot(AudioSource audioSource, Key key)
        {
            // Without a channel, the volume is taken from kStandard.
            PlayOneShot(audioSource, Channel.kStandard, key );
        }

        /// <summary>
        /// Loads audioClips[key] if needed, sets the channel volume, clears the loop flag and plays
        /// the clip as a one-shot. Unlike the file-name overload, it does not check whether the
        /// clip arrived before playing.
        /// </summary>
        public void PlayOneShot(AudioSource audioSource, Channel channel, Key key)
        {
            LoadAudioClip((int)key);
            audioSource.volume = GetVolume(channel);
            audioSource.loop = false;

            audioSource.PlayOneShot(audioClips[(int)key]);
        }

        // 効果音の再生(ファイル名指定)
        public void PlayOneShot(Channel channel, string fileName)
        {
            PlayOneShot(audioSources[(int)channel], channel, fileName);
        }

        // オーディオソースを指定する効果音の再生
        public void PlayOneShot(AudioSource audioSource, string fileName)
        {
            PlayOneShot(audioSource , Channel.kStandard, fileName);
        }

        /// <summary>
        /// Returns without sound when the clip is not cached after LoadAudioClip, meaning the name
        /// is in neither bundle or the repository is not ready. volumeSourceChannel only chooses
        /// the volume; the sound goes to the given source.
        /// </summary>
        public void PlayOneShot(AudioSource audioSource, Channel volumeSourceChannel, string fileName)
        {
            //audioClipを保持していなかったらロード
            if (!LoadAudioClip(fileName))
            {
                return;
            }

            audioSource.volume = GetVolume(volumeSourceChannel);
            audioSource.loop = false;
        
            audioSource.PlayOneShot(simpleAudioClips[fileName]);
        }

        // 効果音の即再生停止
        public void StopInstant(Channel channel)
        {
            // Stops the channel's shared source at once, with no fade and without touching
            // audioStopRequests.
            audioSources[(int)channel].Stop();
        }

        /// <summary>
        /// Called before starting any loop on a channel. Raising loopPlayCount makes a pending
        /// Fadeout exit without stopping the source, and removing the hash lets a later Stop start
        /// a new fade.
        /// </summary>
        private void CancelLoopFadeout(LoopChannel channel)
        {
            loopPlayCount[(int)channel]++;
            audioStopRequests.Remove(loopAudioSources[(int)channel].GetHashCode());
        }

        // 効果音のループ再生
        public void PlayLoop(LoopChannel channel, Key key, float fadeDuration = 0.4f)
        {
            LoadAudioClip((int)key);
            CancelLoopFadeout(channel);

            // A loop that is still playing is cross-faded to the new clip instead of cut, with the
            // same length for both halves.
            if (loopAudioSources[(int)channel].isPlaying)
            {
                StartCoroutine(FadeStopAndPlay(fadeDuration, fadeDuration, loopAudioSources[(int)channel], audioClips[(int)key], (int)channel));
                return;
            }
            loopAudioSources[(int)channel].volume = GetVolume(channel);
            loopAudioSources[(int)channel].loop = true;
            // Resets the fade rate to 1 because an earlier fade may have left it lower.
            loopAudioVolumeFadeRate[(int)channel] = 1f;
            loopAudioSources[(int)channel].clip = audioClips[(int)key];
            loopAudioSources[(int)channel].Play();
        }

        // 効果音のループ再生フェードイン
        public void PlayLoopFadeIn(LoopChannel channel, Key key, float fadeInDuration = 0.4f, float fadeOutDuration = 0.4f)
        {
            LoadAudioClip((int)key);
            CancelLoopFadeout(channel);
            // Same cross-fade path as PlayLoop, but here the fade-in and fade-out lengths can
            // differ.
            if (loopAudioSources[(int)channel].isPlaying)
            {
                StartCoroutine(FadeStopAndPlay(fadeInDuration, fadeOutDuration, loopAudioSources[(int)channel], audioClips[(int)key], (int)channel));
                return;
            }
            // The volume and loop flag are set before Fadein, which assigns the clip, starts
            // playback and drives the rate up from 0.
            loopAudioSources[(int)channel].volume = GetVolume(channel);
            loopAudioSources[(int)channel].loop = true;
            StartCoroutine(Fadein(fadeInDuration, loopAudioSources[(int)channel], audioClips[(int)key], (int)channel));
        }

        // 効果音のループ再生
        public void PlayLoop(LoopChannel channel, string fileName, float fadeDuration = 0.4f)
        {
            // Unlike the Key overload, this one plays nothing when the clip is not cached, and it
            // returns before cancelling any fade-out in progress.
            if (!LoadAudioClip(fileName))
            {
                return;
            }
            CancelLoopFadeout(channel);

            if (loopAudioSources[(int)channel].isPlaying)
            {
                StartCoroutine(FadeStopAndPlay(fadeDuration, fadeDuration, loopAudioSources[(int)channel], simpleAudioClips[fileName], (int)channel));
                return;
            }
            loopAudioSources[(int)channel].volume = GetVolume(channel);
            loopAudioSources[(int)channel].loop = true;
            loopAudioVolumeFadeRate[(int)channel] = 1f;
            loopAudioSources[(int)channel].clip = simpleAudioClips[fileName];
            loopAudioSources[(int)channel].Play();
        }


        // 事前にロードしておく効果音
        private int[] preLoadClipKey =
        {
            (int)Key.kOpenMenu,
            (int)Key.kCloseMenu,
            (int)Key.kDecideMenuContents,
            (int)Key.kCancelMenuContents,
            (int)Key.kMoveMenuCursor,
            (int)Key.kEnvironmentNight,
            (int)Key.kEnvironmentNightIndoor,
            (int)Key.kEnvSea,
            (int)Key.kEnvWeatherWind,
            (int)Key.kEnvWeatherRain,
            (int)Key.kEnvWeatherRainAndWind,
            (int)Key.kEnvWeatherWindCafe,
            (int)Key.kEnvWeatherRainCafe,
            (int)Key.kEnvWeatherRainAndWindCafe,
        };

        // 事前にロードしておく効果音(ファイル名指定)
        private string[] preLoadClipFileName =
        {
            "UiWindow",
        };

        /// <summary>
        /// Hash codes of loop sources with a Fadeout in progress, used to ignore repeated Stop
        /// calls on a source that is already fading.
        /// </summary>
        private HashSet<int> audioStopRequests = new HashSet<int>();

        /// <summary>
        /// Builds one template GameObject with an AudioSource, clones it for each one-shot and loop
        /// channel as children of this object, then destroys the template so only the clones
        /// remain. Menu and environment clips are loaded at once so they stay cached. Scene
        /// callbacks are hooked last, and the SceneSequencer instance event is joined only if that
        /// singleton exists at this point.
        /// </summary>
        private void Start()
        {
            var baseAudioSource = new GameObject("AudioSource", typeof(AudioSource));

            for (int i = 0; i < (int)Channel.kNum; i++)
            {
                var audioSourceGameObject = Instantiate(baseAudioSource, transform);
                audioSources[i] = audioSourceGameObject.GetComponent<AudioSource>();

                audioSources[i].volume = GetVolume((Channel)i);
            }

            for (int i = 0; i < (int)LoopChannel.kNum; i++)
            {
                var audioSourceGameObject = Instantiate(baseAudioSource, transform);
                loopAudioSources[i] = audioSourceGameObject.GetComponent<AudioSource>();

                loopAudioSources[i].volume = GetVolume((LoopChannel)i);
                // Loop fade rates start at 1, so loops play at full channel volume until a fade
                // changes them.
                loopAudioVolumeFadeRate[i] = 1f;
            }

            DestroyImmediate(baseAudioSource);

            foreach (int key in preLoadClipKey)
            {
                LoadAudioClip(key);
            }

            foreach(string fileName in preLoadClipFileName)
            {
                LoadAudioClip(fileName);
            }

            audioStopRequests.Clear();

            // These are static events, so they are removed in OnDestroy to keep a destroyed player
            // from receiving scene callbacks.
            SceneSequencer.OnBeforeLoadScene += OnBeforeLoadScene;
            SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
            SceneSequencer.OnAfterLoadScene += OnAfterLoadScene;

            if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes += OnStartedScenes;
            }
        }

        /// <summary>
        /// Copies the option levels into the masters and reapplies volume and pitch to every source
        /// each frame, so option changes take effect on the next frame.
        /// </summary>
        private void Update()
        {
            SEMasterVolume = OptionInfo.Instance.SEVolume;
            EnvMasterVolume = OptionInfo.Instance.BGMVolume;
            UpdateVolume();
            UpdatePitch();
        }

        /// <summary>
        /// Unhooks the same handlers Start added; the instance event is removed only if the
        /// SceneSequencer singleton still exists.
        /// </summary>
        private void OnDestroy()
        {
            SceneSequencer.OnBeforeLoadScene -= OnBeforeLoadScene;
            SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
            SceneSequencer.OnAfterLoadScene -= OnAfterLoadScene;

            if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes -= OnStartedScenes;
            }
        }

        /// <summary>
        /// Scene-specific volume scales return to 1 before every scene load.
        /// </summary>
        private void OnBeforeLoadScene()
        {
            SEVolumeScale    = 1.0f;
            SE2VolumeScale    = 1.0f;
            EnvVolumeScale   = 1.0f;
        }

        /// <summary>
        /// Only leaving Field or Cafe01 unloads clips and drops the environment bundle; other
        /// scenes keep their clips.
        /// </summary>
        private void OnSceneUnloaded(UnityEngine.SceneManagement.Scene scene)
        {
            if (!IsFieldOrCafe(scene))
            {
                return;
            }

            StopAndUnloadAudioClip();

            if (assetBundleReferenceEnv != null)
            {
                assetBundleReferenceEnv.Dispose();
                assetBundleReferenceEnv = null;
            }
        }

        /// <summary>
        /// Entering the Title scene also unloads clips but keeps the environment bundle reference.
        /// </summary>
        private void OnAfterLoadScene(UnityEngine.SceneManagement.Scene scene)
        {
            if (scene.name == "Title")
            {
                StopAndUnloadAudioClip();
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the two scene names.
        /// </summary>
        private bool IsFieldOrCafe(UnityEngine.SceneManagement.Scene scene)
        {
            if (scene.name == "Field" || scene.name == "Cafe01")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the environment bundle reference once scenes have started; a later
        /// LoadAssetBundleReferenceEnv call loads it again.
        /// </summary>
        private void OnStartedScenes()
        {
            if (assetBundleReferenceEnv != null)
            {
                assetBundleReferenceEnv.Dispose();
                assetBundleReferenceEnv = null;
            }
        }

        /// <summary>
        /// Clears the clip on each one-shot source and stops and clears each loop except sea,
        /// weather and night. It then unloads the audio data of every cached clip not in the
        /// preload lists, and of every env clip. Preloaded keys and file names stay cached, so
        /// environment loops started with those keys keep their clip data.
        /// </summary>
        private void StopAndUnloadAudioClip()
        {
            foreach (var audioSource in audioSources)
            {
                audioSource.clip = null;
            }

            for (int i = 0; i < loopAudioSources.Length; i++)
            {
                if (i == (int)LoopChannel.kEnvironmentNight || i == (int)LoopChannel.kEnvironmentSea || i == (int)LoopChannel.kEnvironmentWeather)
                {
                    continue;
                }
                if (IsPlaying((LoopChannel)i))
                {
                    // Stopped without a fade because their clips are about to be cleared.
                    Stop((LoopChannel)i, false);
                }
                loopAudioSources[i].clip = null;
            }

            for (int i = 0; i < audioClips.Length; i++)
            {
                var shouldNotUnload = false;

                foreach (var loadClipKey in preLoadClipKey)
                {
                    if (i == loadClipKey)
                    {
                        shouldNotUnload = true;
                        break;
                    }
                }

                // A UnityEngine.Object tests false both when it is null and when it has been
                // destroyed, so empty slots are skipped.
                if (!shouldNotUnload && audioClips[i])
                {
                    audioClips[i].UnloadAudioData();
                    audioClips[i] = null;
                }
            }

            // The keys are copied first because entries are removed during the loop.
            var removeKeys = new List<string>(simpleAudioClips.Keys);

            foreach (string removeKey in removeKeys)
            {
                var shouldNotUnload = false;

                foreach(string name in preLoadClipFileName)
                {
                    if (removeKey == name)
                    {
                        shouldNotUnload = true;
                        break;
                    }
                }

                if (!shouldNotUnload && simpleAudioClips[removeKey])
                {
                    simpleAudioClips[removeKey].UnloadAudioData();
                    simpleAudioClips.Remove(removeKey);
                }
            }
            var removeKeysEnv = new List<string>(envAudioClips.Keys);
            foreach (string removeKey in removeKeysEnv)
            {
                if (envAudioClips[removeKey])
                {
                    envAudioClips[removeKey].UnloadAudioData();
                    envAudioClips.Remove(removeKey);
                }
            }

            // Clears the pending-fade markers, so a later Stop on any loop can start a fresh fade.
            audioStopRequests.Clear();
        }

        // 効果音のオンメモリロード
        public void LoadAudioClip(int key)
        {
            // Starts the loader coroutine; when the repository exists it finishes within this
            // call, otherwise the clip arrives on a later frame.
            StartCoroutine(SyncLoadAudioClip(key));
        }

        /// <summary>
        /// Returns if the slot is filled, waits frame by frame for the AssetBundleRepository
        /// singleton, then looks up the SoundFileName entry in "audios/se" and, if it is absent
        /// there, in "audios/nonplayablese". Each bundle reference is loaded on first need and
        /// reused. For example, kOpenMenu looks up "UiMenu". A name found in neither bundle leaves
        /// the slot null, so the next call searches again.
        /// </summary>
        IEnumerator SyncLoadAudioClip(int key)
        {
            if (IsLoadedAudioClip(key))
            {
                yield break;
            }
            // AssetBundleの読み込み準備が終わるまで待機
            while (SingletonMonoBehaviour<AssetBundleRepository>.IsNullInstance)
            {
                yield return null;
            }

            string assetBundleName = "audios/se";
            if (assetBundleReference == null)
            {
                assetBundleReference = AssetBundleRepository.Instance.Load(assetBundleName, true);
            }

            audioClips[key] = assetBundleReference.AssetBundle.LoadAsset<AudioClip>(Utility.GetAssetBundleAssetPath(assetBundleName, SoundFileName[key], "wav"));

            if (audioClips[key] == null)
            {
                assetBundleName = "audios/nonplayablese";
                if (assetBundleReferenceNonPlayable == null)
                {
                    assetBundleReferenceNonPlayable = AssetBundleRepository.Instance.Load(assetBundleName, true);
                }
                audioClips[key] = assetBundleReferenceNonPlayable.AssetBundle.LoadAsset<AudioClip>(Utility.GetAssetBundleAssetPath(assetBundleName, SoundFileName[key], "wav"));
            }
        }

        /// <summary>
        /// Returns whether the clip is cached right after starting the loader; false means it was
        /// not found or the repository is not ready yet.
        /// </summary>
        public bool LoadAudioClip(string fileName)
        {
            StartCoroutine(SyncLoadAudioClip(fileName));
            if (simpleAudioClips.ContainsKey(fileName))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same lookup order as the key loader, but the clip is cached under its file name in
        /// simpleAudioClips. Names found in neither bundle are not cached, so each later call
        /// searches again.
        /// </summary>
        IEnumerator SyncLoadAudioClip(string fileName)
        {
            if (simpleAudioClips.ContainsKey(fileName))
            {
                yield break;
            }
            // AssetBundleの読み込み準備が終わるまで待機
            while (SingletonMonoBehaviour<AssetBundleRepository>.IsNullInstance)
            {
                yield return null;
            }

            string assetBundleName = "audios/se";
            if (assetBundleReference == null)
            {
                assetBundleReference = AssetBundleRepository.Instance.Load(assetBundleName, true);
            }

            var clip = assetBundleReference.AssetBundle.LoadAsset<AudioClip>(Utility.GetAssetBundleAssetPath(assetBundleName, fileName, "wav"));

            if (clip == null)
            {
                assetBundleName = "audios/nonplayablese";
                if (assetBundleReferenceNonPlayable == null)
                {
                    assetBundleReferenceNonPlayable = AssetBundleRepository.Instance.Load(assetBundleName, true);
                }
                clip = assetBundleReferenceNonPlayable.AssetBundle.LoadAsset<AudioClip>(Utility.GetAssetBundleAssetPath(assetBundleName, fileName, "wav"));
            }

            if (clip != null)
            {
                simpleAudioClips.Add(fileName, clip);
            }
        }

        // 効果音が読み込み済みであるか確認する
        public bool IsLoadedAudioClip(int key)
        {
            // Uses Unity's object comparison, so a destroyed clip also counts as not loaded.
            return audioClips[key] != null;
        }

        // 再生を止める
        public void Stop(LoopChannel channel, bool isFadeout = true, float fadeoutDuration = 0.5f)
        {
            // Stopping a silent loop does nothing and leaves the fade state as it is.
            if (!IsPlaying(channel))
            {
                return;
            }

            // The default fade is 0.5 s; Fadeout ignores a second fading Stop on the same source
            // while one is still running.
            if (isFadeout)
            {
                StartCoroutine(Fadeout(fadeoutDuration, loopAudioSources[(int)channel], (int)channel));
            }
            else
            {
                loopAudioSources[(int)channel].Stop();
            }
        }

        // 再生中であるか確認する
        public bool IsPlaying(LoopChannel channel)
        {
            return loopAudioSources[(int)channel].isPlaying;
        }

        // 再生中のSEのKeyを取得する
        public Key GetPlayingKey(LoopChannel channel)
        {
            // Finds the key by comparing the loop's clip with each cached key clip; loops started
            // by file name, or whose key clip was unloaded, give kNone.
            if (!IsPlaying(channel))
            {
                return Key.kNone;
            }

            for (int i = 0; i < audioClips.Length; i++)
            {
                if (loopAudioSources[(int)channel].clip == audioClips[i])
                {
                    return (Key)i;
                }
            }

            return Key.kNone;
        }
    }
}
