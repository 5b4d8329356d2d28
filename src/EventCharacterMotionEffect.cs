/*
 * Plays sound effects for one character model in response to event strings such as
 * "FootSteps@playable". The part before '@' picks the sound, and the optional second part decides,
 * together with the scene and conversation state, whether anything plays. Every public entry point
 * splits its argument on '@', runs it through IsEnablePlay, and then calls the SEPlayer singleton
 * on the kEvent01 or kStandard channel. The serialized footStepType selects the per-character
 * variant: a fixed one-shot, a random version, a ground- and rain-dependent footstep, or a dragon
 * motion sound chosen by growth phase. PlayOneByOneSEEvents keeps a file name and index between
 * calls, so repeated events step through numbered versions in order.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	// キャラ個別MotionEffectをスクリプトで再生する
	// ステップ、技
	public class EventCharacterMotionEffect : MonoBehaviour
	{
		/// <summary>
		/// Unity stores serialized enum fields by their integer value, so inserting or reordering
		/// members shifts what existing components are set to. Dragon01 starts at 0, the Chara
		/// entries run from 4 to 21, Animal01 is pinned at 22 and Other ends up at 29.
		/// </summary>
		public enum FootStepType
		{
			None = -1,

			// 足音初期設定
			// ドラゴン
			Dragon01 = 0,
			Dragon02,
			Dragon03,
			Dragon04,

			// キャラ
			Chara01,
			Chara02,
			Chara03,
			Chara04,
			Chara05,
			Chara06,
			Chara07,
			Chara08,
			Chara09,
			Chara10,
			Chara11,
			Chara12,
			Chara13,
			Chara14,
			Chara15,
			Chara16,
			Chara17,
			Chara18,

			// 動物
			Animal01 = 22,
			/// <summary>
			/// Only Animal01 and Animal02 have footstep cases in MotionEffectEvents. The other
			/// Animal entries match no type-dependent case there, so they only get the sounds that
			/// ignore footStepType.
			/// </summary>
			Animal02,
			Animal03,
			Animal04,
			Animal05,
			Animal06,
			Animal07,

			// その他
			Other,
		}

		/// <summary>
		/// Chooses the branch in every type-dependent switch of MotionEffectEvents. Left at None,
		/// footstep and dragon events play nothing, while Serve falls back to "MotionCatering_03"
		/// and generic events such as Jump still play.
		/// </summary>
		[SerializeField] private FootStepType footStepType = FootStepType.None;

		// 接地しているところからのRayの長さ
		// ※主人公以外は影響を受けません。
		[Header("主人公以外影響なし")]
		[SerializeField] protected float groundCheckDistance = 0.3f;

		// ワンバイワン用
		private string oneByOnePlayFileName = string.Empty;
		/// <summary>
		/// Position within the numbered versions of oneByOnePlayFileName. It is reset to 0 when the
		/// name changes or when no version exists at the current index.
		/// </summary>
		private int oneByOnePlayIndex = 0;

		/// <summary>
		/// 各種効果音の再生
		/// </summary>
		/// <param name="type">モーションイベント名</param>
		public void MotionEffectEvents(string type)
		{
			// Everything after the first '@' is read only by IsEnablePlay. For example,
			// "Serve@always" becomes ["Serve", "always"] and the switch below sees "Serve".
			string[] splitStr = type.Split('@');

			// The gate runs before the switch, so a blocked event also skips the ground check
			// further down.
			if (!IsEnablePlay(splitStr))
			{
				return;
			}

			type = splitStr[0];

			// Names that match no case are ignored silently after passing the gate.
			switch (type)
			{
			// キャラ移動時の足音再生
			case "FootStepsWalk":
			case "FootSteps":
				{
					// Marks that a footstep has already played, which ends this case before the
					// animal branch and the ground check.
					bool isPlayFootSteps = false;

					// FootStepsを使用しているモデルの処理
					switch (footStepType)
					{
						// キャラ03
						case FootStepType.Chara03:
							// Chara03, Chara11, Chara17 and Chara18 use a single fixed clip, while
							// every other type in this switch goes through RandomVersionSE.
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "FootStepsChara03");
							isPlayFootSteps = true;
							break;
						// キャラ04
						case FootStepType.Chara04:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara04", 5);
							isPlayFootSteps = true;
							break;
						// キャラ05
						case FootStepType.Chara05:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara05", 5);
							isPlayFootSteps = true;
							break;
						// キャラ06
						case FootStepType.Chara06:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara06", 5);
							isPlayFootSteps = true;
							break;
						// キャラ07
						case FootStepType.Chara07:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara07", 5);
							isPlayFootSteps = true;
							break;
						// キャラ08
						case FootStepType.Chara08:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara08", 5);
							isPlayFootSteps = true;
							break;
						// キャラ09
						case FootStepType.Chara09:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara09", 5);
							isPlayFootSteps = true;
							break;
						// キャラ10
						case FootStepType.Chara10:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara10", 5);
							isPlayFootSteps = true;
							break;
						// キャラ11
						case FootStepType.Chara11:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "FootStepsChara11");
							isPlayFootSteps = true;
							break;
						// キャラ12
						case FootStepType.Chara12:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara12", 5);
							isPlayFootSteps = true;
							break;
						// キャラ13
						case FootStepType.Chara13:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara13", 5);
							isPlayFootSteps = true;
							break;
						// キャラ14
						case FootStepType.Chara14:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara14", 5);
							isPlayFootSteps = true;
							break;
						// キャラ15
						case FootStepType.Chara15:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara15", 5);
							isPlayFootSteps = true;
							break;
						// キャラ16
						case FootStepType.Chara16:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsChara16", 5);
							isPlayFootSteps = true;
							break;
						// キャラ17
						case FootStepType.Chara17:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "FootStepsRobo");
							isPlayFootSteps = true;
							break;
						// キャラ18
						case FootStepType.Chara18:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "FootStepsRoboAssistant");
							isPlayFootSteps = true;
							break;
						// その他
						case FootStepType.Other:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "FootStepsMobMale", 5);
							isPlayFootSteps = true;
							break;
					}

					// FootStepsを使用しているモデルの場合はここまで
					if (isPlayFootSteps)
					{
						// This break leaves the outer case, so no surface check is made for these
						// types.
						break;
					}

					// ストーリー会話中ではない場合は動物モデルへの処理へ移行
					if (!ConversationSequencer.IsStoryConversation)
					{
						// Animal footsteps are reached only outside a story conversation. Outside
						// the viewer, an event with no '@' suffix only passes the gate during a
						// story conversation, so these sounds need "@playable" or "@always" to
						// play in normal use.
						switch (footStepType)
						{
							// 動物01
							case FootStepType.Animal01:
								SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionEggBirdWalk");
								isPlayFootSteps = true;
								break;
							// 動物02
							case FootStepType.Animal02:
								SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionAnimalRun");
								isPlayFootSteps = true;
								break;
						}

						// 動物系のモデルはここまで
						if (isPlayFootSteps)
						{
							// When Animal01 or Animal02 are skipped because a story conversation
							// is running, they fall through to the ground check, match nothing in
							// the final switch, and play no sound.
							break;
						}
					}

					// Rain only counts when SceneSequencer.IsInField() is true; a rainy weather
					// flag anywhere else still gives dry footsteps.
					bool isRain = Weather.HasWeatherFlag(SingletonMonoBehaviour<Weather>.Instance.CurrentWeather, WeatherFlags.Rainy) && SceneSequencer.IsInField();
					// Classifies the surface at transform.position using groundCheckDistance as
					// the check length. This runs for every type that reaches here, including
					// those the final switch ignores.
					Utility.FootStepResult footStepResult = Utility.CheckFootStepResult(this.transform.position, groundCheckDistance);
					// Stone is the fallback, so Other and any result without a case below both
					// play stone footsteps.
					SEPlayer.FootStepGroundType groundType = SEPlayer.FootStepGroundType.kStone;

					switch (footStepResult)
					{
						case Utility.FootStepResult.Grass:
							groundType = SEPlayer.FootStepGroundType.kGrass;
							break;
						case Utility.FootStepResult.Road:
							groundType = SEPlayer.FootStepGroundType.kRoad;
							break;
						case Utility.FootStepResult.Sand:
							groundType = SEPlayer.FootStepGroundType.kSand;
							break;
						case Utility.FootStepResult.Other:
							groundType = SEPlayer.FootStepGroundType.kStone;
							break;
						default:
							break;
					}

					// ドラゴン及びキャラの足音再生
					switch (footStepType)
					{
						// キャラ01
						case FootStepType.Chara01:
							// Only Chara01, Chara02 and the four dragons get surface- and
							// rain-dependent footsteps. None and the Animal types that reach this
							// switch play nothing.
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kChara01, groundType, isRain);
							break;
						// キャラ02
						case FootStepType.Chara02:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kChara02, groundType, isRain);
							break;
						// ドラゴン01
						case FootStepType.Dragon01:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kDragon01, groundType, isRain);
							break;
						// ドラゴン02
						case FootStepType.Dragon02:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kDragon02, groundType, isRain);
							break;
						// ドラゴン03
						case FootStepType.Dragon03:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kDragon03, groundType, isRain);
							break;
						// ドラゴン04
						case FootStepType.Dragon04:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(SEPlayer.FootStepCharaType.kDragon04, groundType, isRain);
							break;
					}
				}
			break;
			// 準備動作
			case "Serve":
			{
				// Default clip for every type except Chara01 and Chara02, including None.
				string fileName = "MotionCatering_03";
				switch (footStepType)
				{
					// キャラ01
					case FootStepType.Chara01:
						fileName = "MotionCatering";
						break;
					// キャラ02
					case FootStepType.Chara02:
						fileName = "MotionCatering_02";
						break;
				}
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, fileName);
			}
			break;
			case "FootStepsEscape":
				{
					switch (footStepType)
					{
						// キャラ06
						case FootStepType.Chara06:
							// FootStepsEscape and EventStronglyThrow each sound for one type only,
							// Chara06 and Chara07 respectively. EventStronglyThrow passes 10 to
							// RandomVersionSE instead of the 5 used elsewhere.
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "MotionScurry", 5);
							break;
						default:
							break;
					}
				}
				break;
			// つよがりパンチ直後の派手に吹き飛ばされた時の声
			case "EventStronglyThrow":
				{
					switch (footStepType)
					{
						// キャラ07
						case FootStepType.Chara07:
							SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "EventStronglyThrow", 10);
							break;
						default:
							break;
					}
				}	
				break;
			// ジャンプ
			case "Jump":
				// Jump, Landing, Pick, Shake and Throw ignore footStepType and use SEPlayer.Key
				// constants on kStandard rather than file names.
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionJump);
				break;
			case "Landing":
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionLanding);
				break;
			// 口笛いうぇえぃ
			case "Whistle":
				{
					// キャラ01
					// キャラ02
					switch (footStepType)
					{
						case FootStepType.Chara01:
							// Whistle sounds only for Chara01 and Chara02, each with its own key.
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionWhistleBoy);
							break;
						case FootStepType.Chara02:
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionWhistleGirl);
							break;
					}
				}
				break;
			// にゅ
			case "Pick":
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionPick);
				break;
			// フルフル
			case "Shake":
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionShakeTree);
				break;
			// ぶん
			case "Throw":
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionThrow);
				break;
			case "Tackle":	// タックル
			{
				switch (footStepType)
				{
					case FootStepType.Dragon01:
						// Dragon01 to Dragon04 map in order to the Baby, Boy, Young and Adult
						// phases. The same mapping is repeated in Smash, Eat, Joy, Cry, Angry and
						// Sad.
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kTackle, DragonStatus.DragonPhase.Baby);
						break;
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kTackle, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kTackle, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kTackle, DragonStatus.DragonPhase.Adult);
						break;
				}
			}
			break;
			case "Smash":	// 叩きつけ
			{
				switch (footStepType)
				{
					case FootStepType.Dragon01:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSmash, DragonStatus.DragonPhase.Baby);
						break;
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSmash, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSmash, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSmash, DragonStatus.DragonPhase.Adult);
						break;
				}
			}
			break;
			case "Eat":		// 食事
			{
				switch (footStepType)
				{
					case FootStepType.Dragon01:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kEat, DragonStatus.DragonPhase.Baby);
						break;
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kEat, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kEat, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kEat, DragonStatus.DragonPhase.Adult);
						break;
				}
			}	
			break;
			case "DragonEmotionStruggle":	// 手から離れる時
			{
				switch (footStepType)
				{
					case FootStepType.Dragon01:
						// Struggle sounds only for Dragon01, and it uses a random file set rather
						// than a phase-based dragon motion sound.
						SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, "DragonStruggle", 5);
						break;
					default:
						break;
				}
			}
			break;
			case "DragonEmotionCry":		// 鳴く
			{
				switch (footStepType)
				{
					case FootStepType.Dragon02:
						// Cry, Angry and Sad have no Dragon01 case, so the Baby phase is silent
						// for these three events.
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kCall, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kCall, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kCall, DragonStatus.DragonPhase.Adult);
						break;
				}
			}
			break;
			case "DragonEmotionJoy":	// 普通
			{
				switch (footStepType)
				{
					case FootStepType.Dragon01:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Baby);
						break;
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Adult);
						break;
				}
			}
			break;
			case "DragonEmotionAngry":	// 怒る
			{
				switch (footStepType)
				{
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kAngry, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kAngry, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kAngry, DragonStatus.DragonPhase.Adult);
						break;
				}
			}
			break;
			case "DragonEmotionSad":	// 悲しい
				switch(footStepType)
				{
					case FootStepType.Dragon02:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSad, DragonStatus.DragonPhase.Boy);
						break;
					case FootStepType.Dragon03:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSad, DragonStatus.DragonPhase.Young);
						break;
					case FootStepType.Dragon04:
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kSad, DragonStatus.DragonPhase.Adult);
						break;
					default:
						break;
				}
			break;
			// ズッキードン叫ぶ
			case "ZukkidonCry":
				// These creature sounds ignore footStepType and, like the animal footsteps, are
				// blocked during a story conversation. Outside the viewer they therefore need
				// "@playable" or "@always" in the event string.
				if (!ConversationSequencer.IsStoryConversation)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionAnimalCry");
				}
			break;
			// ヤキドリはばたく
			case "YakidoriFlap01":
				if (!ConversationSequencer.IsStoryConversation)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionFlap03_a");
				}
			break;
			// ヤキドリはばたく
			case "YakidoriFlap02":
				if (!ConversationSequencer.IsStoryConversation)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionFlap03_b");
				}
			break;
			// タケトンボはばたく
			case "TaketonboFly":
				if (!ConversationSequencer.IsStoryConversation)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, "MotionDragonflyFly");
				}
			break;
			}
		}

		public void PlaySEEvents(string name)
		{
			// Plays the part before '@' directly as the SE name on kEvent01, so the event string
			// must match that name exactly.
			string[] splitStr = name.Split('@');

			if (!IsEnablePlay(splitStr))
			{
				return;
			}

			name = splitStr[0];
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kEvent01, name);
		}

		public void PlayRandomVersionSEEvents(string name)
		{
			string[] splitStr = name.Split('@');

			if (!IsEnablePlay(splitStr))
			{
				return;
			}

			name = splitStr[0];
			// Works like PlaySEEvents but lets SEPlayer pick a random version, passing 5 as the
			// random footsteps do.
			SingletonMonoBehaviour<SEPlayer>.Instance.RandomVersionSE(SEPlayer.Channel.kEvent01, name, 5);
		}

		// ワンバイワン処理
		public void PlayOneByOneSEEvents(string name)
		{
			// Example with versions at indexes 0, 1 and 2: successive calls play 0, 1 and 2. The
			// fourth call finds nothing at 3, replays 0, and leaves the index at 1. The state
			// lives on this component, so each character steps through its own sequence.
			string[] splitStr = name.Split('@');

			if (!IsEnablePlay(splitStr))
			{
				return;
			}

			// 入力された名前が異なる場合はリセット
			name = splitStr[0];
			// A different name restarts the sequence at 0, while calling again with the same name
			// continues it.
			if (oneByOnePlayFileName != name)
			{
				oneByOnePlayIndex = 0;
			}

			// 現在指定されているインデックスのボイスファイルが無ければ頭から再生
			if (!SingletonMonoBehaviour<SEPlayer>.Instance.IndexVersionSE(SEPlayer.Channel.kEvent01, name, oneByOnePlayIndex))
			{
				// 再生してみて、頭から再生
				oneByOnePlayIndex = 0;
				// If index 0 also has no version, the index still advances to 1, and the next call
				// tries 1 before falling back to 0 again.
				SingletonMonoBehaviour<SEPlayer>.Instance.IndexVersionSE(SEPlayer.Channel.kEvent01, name, oneByOnePlayIndex);
			}

			// ワンバイワンを再生状態に移行
			oneByOnePlayFileName = name;

			// 次回以降にむけて加算
			oneByOnePlayIndex++;
		}
	
		/// <summary>
		/// イベント中に、口パクをさせるのに利用する
		/// </summary>
		public void StartLipSyncOnce()
		{
			// Requires an EventSceneAnimationChanger on the same GameObject; GetComponent returns
			// null otherwise and this call throws.
			GetComponent<EventSceneAnimationChanger>().StartLipSyncOnce();
		}

		// イベント再生条件
		private bool IsEnablePlay(string[] eventParams)
		{
			// Without a ConversationSequencer instance nothing plays at all, not even in the
			// animation viewer, because this check comes before the viewer test.
			if (SingletonMonoBehaviour<ConversationSequencer>.CheckInstance == null)
			{
				return false;
			}

			if (eventParams.Length <= 0)
			{
				return false;
			}

			// Both flags read the second '@' segment, so one event string can carry only one of
			// them; any later segments are ignored.
			const int IsPlayable = 1;
			const int IsAlways = 1;

			bool isPlayable = false;
			bool isAlways = false;
			if (eventParams.Length > 1)
			{
				if (eventParams[IsPlayable] == "playable")
				{
					isPlayable = true;
				}

				if (eventParams[IsAlways] == "always")
				{
					isAlways = true;
				}
			}

			// Precedence runs viewer, then "always", then "playable", then no flag. In the viewer
			// everything plays, and "always" plays in or out of story conversations. "playable"
			// plays only outside a story conversation. A string with no recognised flag, such as
			// "FootSteps" or "FootSteps@x", plays only during a story conversation.
			bool isPlay = false;

			//ビューワのみ再生
			if (SceneSequencer.IsInAnimationViewer())
			{
				isPlay = true;
			}
			// 常時再生
			else if (isAlways)
			{
				isPlay = true;
			}
			else if (isPlayable)
			{
				//非ストーリー会話中なら再生
				if (!ConversationSequencer.IsStoryConversation)
				{
					isPlay = true;
				}
			}
			else
			{
				//ストーリー会話中なら再生
				if (ConversationSequencer.IsStoryConversation)
				{
					isPlay = true;
				}
			}

			// False whenever none of the branches above set it, for example "Jump@playable" while
			// a story conversation is running outside the viewer.
			return isPlay;
		}
	}

}
