/*
 * Runs the sequence of feeding a dish to the dragon. SetUpGiveDish stores the dish's rank, colour
 * and target phase, creates an animation helper for the player and the dragon, checks distance and
 * locks the player. GiveDishCall then either starts GiveDish at once (Young or Adult outside the
 * field) or calls the dragon and waits for its follow callback, with a 30-second timeout. GiveDish
 * positions player or dragon and plays the feed and eat clips; OnEatAnimationFinished reports the
 * meal to DragonStatus. Update ticks both helpers and, once a finish flag is set, tears down
 * listeners and references on the following frame.
 */
using System.Collections;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BRIMELIN
{
	///<summary> ドラゴンに料理を与える処理を管理するクラス </summary>
	public class GiveDragonDishManager : SingletonMonoBehaviour<GiveDragonDishManager>
	{
		/// <summary> 料理を与えるアニメーション名 </summary>
		private const string giveDishAnimationName = "@Feed";

		/// <summary> 料理を与えるアニメーション(01形態用)名 </summary>
		private const string giveDish01AnimationName = "@Feed01";

		/// <summary> 料理を与えるアニメーション(02形態用)名 </summary>
		private const string giveDish02AnimationName = "@Feed01";

		/// <summary> 料理を与えるアニメーション(03形態用)名 </summary>
		private const string giveDish03AnimationName = "@Feed04";

		/// <summary> 料理を与えるアニメーション(04形態用)名 </summary>
		private const string giveDish04AnimationName = "@Feed04";

		/// <summary> 食べるアニメーション名 </summary>
		private const string eatAnimationName = "@Eat";

		/// <summary> 爽やかモードで食べるアニメーション名 </summary>
		private const string cafeEatAnimationName = "@CafeEat";

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離(01形態用) </summary>
		private const float giveDishDistance01 = 0.65f;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離(02形態用) </summary>
		private const float giveDishDistance02 = 1f;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離(03形態用) </summary>
		private const float giveDishDistance03 = 1.7f;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離(04形態用) </summary>
		private const float giveDishDistance04 = 2.1f;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離(爽やかモード用) </summary>
		private const float giveDishDistanceCafe = 1.25f;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離のあそび(爽やかモード用) </summary>
		private const float giveDishDistanceCafeMargin = 1f;

		/// <summary> ドラゴンを呼べる、エンジャとドラゴンの距離 </summary>
		private const float giveDishDistanceDragonCall = 4f;

		/// <summary> タイムアウト秒数 </summary>
		private const float timeOutSeconds = 30f;

		/// <summary> プレイヤーのコントローラ </summary>
		private PlayerController playerController = null;

		/// <summary> ドラゴンのコントローラ </summary>
		private DragonAIController dragonAIController = null;

		/// <summary> 料理を持つアニメーションを制御するオブジェクト(プレイヤー) </summary>
		private EventAnimationHelper playerEventAnimationHelper = null;

		/// <summary> 料理を持つアニメーションを制御するオブジェクト(ドラゴン) </summary>
		private EventAnimationHelper dragonEventAnimationHelper = null;

		/// <summary> 料理を与える際の、エンジャとドラゴンの距離 </summary>
		private float giveDishDistance = 0f;

		/// <summary> 料理のランク </summary>
		private int giveDishRank = 0;

		/// <summary> 料理の色 </summary>
		private DishColor giveDishColor = null;

		/// <summary> 変える形態 </summary>
		private int changeDragonPhase = 0;

		/// <summary> 料理を与えるコルーチンが実行中かどうか </summary>
		private bool isGiveDishCoroutineStarted = false;

		/// <summary> 料理を与えている最中か </summary>
		private bool isGivingDish = false;

		/// <summary> プレイヤーについて行くのが終わったか </summary>
		private bool isFinishedFollowPlayer = false;

		/// <summary> 料理を与えるのが終わったか </summary>
		private bool isFinishedGiveDish = false;

		/// <summary> タイムアウトのチェックをするか </summary>
		private bool isCheckTimeOut = false;

		/// <summary> タイムアウト経過時間 </summary>
		private float timeOutTimer = 0f;

		/// <summary> タイムアウトになってキャンセルされたかどうか </summary>
		private bool isTimeOutCanceled = false;

		/// <summary> 料理を与えている最中か </summary>
		public bool IsGivingDish { get { return isGivingDish; } }

		///<summary> 開始時に呼ばれる </summary>
		private void Start()
		{
			// Unsubscribed again in OnDestroy.
			SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
		}

		///<summary> 破棄時の処理 </summary>
		private void OnDestroy()
		{
			// ドラゴン側で関数を呼んでくれてないときがあるので強制的に呼ぶ
			if (dragonAIController)
			{
				dragonAIController.followPlayerCallback.RemoveListener(OnFollowPlayerFinished);
			}

			// プレイヤーのアニメーションイベント登録解除
			if (playerEventAnimationHelper != null)
			{
				playerEventAnimationHelper.OnAnimationFinished -= OnGiveDishAnimationFinished;
			}

			// ドラゴンのアニメーションイベント登録解除
			if (dragonEventAnimationHelper != null)
			{
				dragonEventAnimationHelper.OnAnimationFinished -= OnEatAnimationFinished;
			}

			SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
		}

		///<summary> シーンがアンロードされたときに呼ばれる </summary>
		private void OnSceneUnloaded(Scene scene)
		{
			// Only an unload of the field or cafe scene clears isGivingDish; other unloads leave
			// it as is.
			if(IsFieldOrCafe(scene))
			{
				// フィールドか爽やかモードかでシーン切り替えが入った場合料理を上げている処理が終わるので
				// フラグ等をフィールド用にリセットしておく
				isGivingDish = false;
			}
		}

		///<summary> フィールドか爽やかモードかどうかの判断 </summary>
		private bool IsFieldOrCafe(Scene scene)
		{
			// Exact scene-name match; any other name returns false.
			if(scene.name == "Field" || scene.name == "Cafe01")
			{
				return true;
			}
			return false;
		}

		///<summary> 更新処理 </summary>
		private void Update()
		{
			// プレイヤーキャラクターのアニメーションヘルパー更新
			if (playerEventAnimationHelper != null)
			{
				// The helpers are created with new, so this loop is what calls their Update each
				// frame.
				playerEventAnimationHelper.Update();
			}

			// ドラゴンのアニメーションヘルパー更新
			if (dragonEventAnimationHelper != null)
			{
				dragonEventAnimationHelper.Update();
			}

			// プレイヤーについて行くのが終わったら
			if (isFinishedFollowPlayer)
			{
				// プレイヤーについて行くのが終わった時のコールバックを削除
				if(dragonAIController)
				{
					// OnFollowPlayerFinished only sets the flag; the listener is removed here on
					// the next Update.
					dragonAIController.followPlayerCallback.RemoveListener(OnFollowPlayerFinished);
				}

				isFinishedFollowPlayer = false;
			}

			// 料理を与えるのが終わったら
			if(isFinishedGiveDish)
			{
				// 状態を戻す
				if (playerEventAnimationHelper != null)
				{
					// Reached after OnEatAnimationFinished or CallCancel sets the flag. Clearing
					// every reference makes the next SetUpGiveDish start from scratch.
					playerEventAnimationHelper.OnAnimationFinished -= OnGiveDishAnimationFinished;
					playerEventAnimationHelper = null;
				}

				if(dragonEventAnimationHelper != null)
				{
					dragonEventAnimationHelper.OnAnimationFinished -= OnEatAnimationFinished;
					dragonEventAnimationHelper = null;
				}

				playerController = null;
				dragonAIController = null;

				isFinishedGiveDish = false;
			}

			// タイムアウトのチェックを行う場合
			if(isCheckTimeOut)
			{
				// タイマーを進める
				timeOutTimer += Time.deltaTime;

				// タイムアウトになったら
				if (timeOutTimer > timeOutSeconds)
				{
					// 呼んでもドラゴンが寄ってこなかったということで
					CallCancel();

					// Example: if the follow callback never comes, timeOutTimer passes 30 seconds
					// (about 1800 frames at 60 fps) and the cancel runs once. GiveDish clears the
					// check as soon as it starts.
					isCheckTimeOut = false;
				}
			}
		}

		/// <summary>
		/// ドラゴンが寄ってこないキャンセル処理
		/// </summary>
		private void CallCancel()
		{
			// コルーチンが開始されていたら無視
			if(isGiveDishCoroutineStarted)
			{
				// Once GiveDish is running, the cancel is ignored and feeding proceeds.
				return;
			}

			// プレイヤーを操作できるように
			if (playerController)
			{
				playerController.IsEnableControll = true;
			}

			// ドラゴンを操作できるように
			if (dragonAIController)
			{
				dragonAIController.followPlayerCallback.RemoveListener(OnFollowPlayerFinished);
				dragonAIController.IsEnableControll = true;
			}

			isFinishedFollowPlayer = false;
			isGivingDish = false;

			// Lets the next Update release both helpers and controllers, as after a normal meal.
			isFinishedGiveDish = true;

			// 現在の料理猶予時間を止める
			SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach = false;
		}

		/// <summary>
		/// ドラゴンのついていく系処理が終わったら
		/// </summary>
		public void OnFollowPlayerFinished()
		{
			// The dish is given right after the dragon finishes following; GiveDish's own guard
			// stops a second start.
			isFinishedFollowPlayer = true;

			StartCoroutine(GiveDish());
		}

		/// <summary>
		/// 料理を与える準備
		/// </summary>
		public bool SetUpGiveDish(Recipe recipe, DishAddedValue addedValue, int foodStuffBonus)
		{
			// プレイヤー取得
			var playerObj = GameObject.FindGameObjectWithTag("Player");
			// Assumes a Player-tagged object with a PlayerController exists.
			playerController = playerObj.GetComponent<PlayerController>();

			// プレイヤー側のアニメーションヘルパーを作成
			playerEventAnimationHelper = new EventAnimationHelper();
			playerEventAnimationHelper.Setup(playerObj);

			// 料理ランクの設定
			giveDishRank = recipe.rank + addedValue.addedValue + foodStuffBonus;

			// 料理色の保存
			giveDishColor = recipe.dishColor;

			// 変化する形態を保存
			changeDragonPhase = recipe.changeDragonPhase;

			// ドラゴンが取得できるか
			if (SingletonMonoBehaviour<DragonStatus>.Instance.Dragons == null)
			{
				// This early return and the ones below leave the player unlocked and isGivingDish
				// false, although the dish data and player helper are already stored.
				return false;
			}

			// 現在のドラゴンを取得
			var dragonObj = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon();
			if(dragonObj == null)
			{
				return false;
			}
			dragonAIController = dragonObj.GetComponent<DragonAIController>();

			// ドラゴン側のアニメーションヘルパーを作成
			dragonEventAnimationHelper = new EventAnimationHelper();
			dragonEventAnimationHelper.Setup(dragonObj);


			// 距離が次の時は料理を与えられない
			if (IsInCafeAndOverYoung())
			{
				// 爽やかモードの時は距離を大目に判定する
				if(Vector3.Distance(dragonObj.transform.position, playerController.transform.position) > (giveDishDistanceCafe + giveDishDistanceCafeMargin))
				{
					// Example: the cafe limit is 1.25 + 1 = 2.25, so a dragon 2.3 away cannot be
					// fed.
					return false;
				}
			}
			else
			{
				if (Vector3.Distance(dragonObj.transform.position, playerController.transform.position) > giveDishDistanceDragonCall)
				{
					// In the field, the dragon can be called from up to 4 units away.
					return false;
				}
			}

			// プレイヤーを動けないようにする
			playerController.IsEnableControll = false;

			// 爽やかモードであるか、ドラゴンがヤングかアダルトであるかで
			// ドラゴン呼び出しの挙動を変更する
			if (IsInCafeAndOverYoung())
			{
				// Young or Adult outside the field use 1.25 regardless of phase.
				giveDishDistance = giveDishDistanceCafe;
			}
			else
			{
				// Baby 0.65, Boy 1, Young 1.7, Adult 2.1; a phase outside these cases keeps the
				// previous value.
				switch (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase)
				{
					case DragonStatus.DragonPhase.Baby:
						giveDishDistance = giveDishDistance01;
						break;

					case DragonStatus.DragonPhase.Boy:
						giveDishDistance = giveDishDistance02;
						break;

					case DragonStatus.DragonPhase.Young:
						giveDishDistance = giveDishDistance03;
						break;

					case DragonStatus.DragonPhase.Adult:
						giveDishDistance = giveDishDistance04;
						break;
				}
			}
			// 与え開始
			isGivingDish = true;
			// isGivingDish is set only on this success path.
			return true;
		}

		/// <summary>
		/// ドラゴンを呼ぶ
		/// </summary>
		/// <returns>true:ドラゴンが呼ばれる可能性有り, false:ドラゴンが遠すぎて呼べなかった</returns>
		public bool GiveDishCall()
		{
			// 爽やかモードかヤングアダルトならドラゴン特になにもせず
			if (IsInCafeAndOverYoung())
			{
				// The dragon is not called; positioning happens inside GiveDish instead.
				StartCoroutine(GiveDish());
			}
			else
			{
				// ドラゴンを呼ぶ
				dragonAIController.PlayerCallReact();

				// AI側が走る処理を終わらせたかわかるようにコールバックを登録
				dragonAIController.followPlayerCallback.AddListener(OnFollowPlayerFinished);

				// そのまま料理を与えられずフィードアウトにならないようタイムアウトチェックを行う
				isCheckTimeOut = true;
				// The timer is reset only on the call path, since the direct path starts GiveDish
				// at once.
				timeOutTimer = 0f;
			}
			
			// 料理のメーター止める
			SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach = true;
			// Both branches return true.
			return true;
		}

		/// <summary>
		/// 料理を与えるアニメーション終了時
		/// </summary>
		public void OnGiveDishAnimationFinished(string clipName)
		{
			// プレイヤーの料理を与えるアニメーションが終了していたら、プレイヤーを操作できるように戻す
			if (clipName.IndexOf(giveDishAnimationName) >= 0)
			{
				// IndexOf matches any clip containing "@Feed", which covers the "@Feed01" and
				// "@Feed04" clips used by GiveDish.
				playerController.IsEnableControll = true;
				playerEventAnimationHelper.EventEnd(false, true);
			}
		}

		/// <summary>
		/// 料理を食べるアニメーション終了時
		/// </summary>
		public void OnEatAnimationFinished(string clipName)
		{
			// ドラゴンの料理を食べるアニメーションが終了していたら、ドラゴンを食べた料理のランクで日記をつける。
			// またドラゴンを操作できるようにしておく。
			if (clipName.IndexOf(eatAnimationName) >= 0 || clipName.IndexOf(cafeEatAnimationName) >= 0)
			{
				// 爽やかモードであるか、ドラゴンがヤングか大人であるなら、
				// この場でドラゴンを操作できるようにしてあげる
				dragonAIController.IsEnableControll = true;
				// Re-enables the look-at component that GiveDish disabled.
				dragonAIController.GetComponent<DragonFinalIKLookAt>().enabled = true;

				dragonEventAnimationHelper.EventEnd(false, true);
				// giveDishRank is recipe rank plus added value plus bonus, e.g. 3 + 1 + 2 = 6.
				dragonAIController.RequestEmotion(giveDishRank);

				DragonStatus.BodyPrimaryColor bodyPrimaryColor = DragonStatus.BodyPrimaryColor.None;

				// An importName not in these five cases leaves the colour as None.
				switch (giveDishColor.importName)
				{
					case "赤":
						bodyPrimaryColor = DragonStatus.BodyPrimaryColor.Red;
						break;

					case "緑":
						bodyPrimaryColor = DragonStatus.BodyPrimaryColor.Green;
						break;

					case "青":
						bodyPrimaryColor = DragonStatus.BodyPrimaryColor.Blue;
						break;

					case "黒":
						bodyPrimaryColor = DragonStatus.BodyPrimaryColor.Black;
						break;

					case "白":
						bodyPrimaryColor = DragonStatus.BodyPrimaryColor.White;
						break;						
				}

				// ドラゴンに料理を与える(日記に書く)処理を行う
				SingletonMonoBehaviour<DragonStatus>.Instance.EatFood(giveDishRank, bodyPrimaryColor, changeDragonPhase);

				// 現在の料理猶予時間を止める
				SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach = false;

				// This and the flag below end the feeding and trigger cleanup in the next Update.
				isGivingDish = false;

				isFinishedGiveDish = true;
			}
		}

		/// <summary>
		/// 料理を与える処理
		/// </summary>
		public IEnumerator GiveDish()
		{
			// Both GiveDishCall and the follow callback can start this coroutine; the flag makes
			// the later start exit at once.
			if (isGiveDishCoroutineStarted)
			{
				yield break;
			}
			isGiveDishCoroutineStarted = true;

			// Feeding has begun, so the call timeout must no longer cancel it.
			isCheckTimeOut = false;

			// Waits for both helpers to leave any animation transition; both must be non-null, so
			// SetUpGiveDish must have succeeded.
			while (playerEventAnimationHelper.IsInTransition() || dragonEventAnimationHelper.IsInTransition())
			{
				yield return null;
			}

			// ドラゴンの操作を止める
			dragonAIController.ResetState();
			// Dragon AI stays disabled until OnEatAnimationFinished re-enables it.
			dragonAIController.IsEnableControll = false;

			// ドラゴンの力尽き時の姿勢修正も止めておく
			dragonAIController.GetComponent<DragonFinalIKLookAt>().enabled = false;

			// ドラゴンの頭が置いていかれないようにIKのウェイトを0にしておく
			dragonAIController.GetComponentInChildren<LookAtIK>().solver.IKPositionWeight = 0f;

			// プレイヤーのコントローラーを動かないようにした上で位置、回転を変える
			Vector3 newPlayerPosition = dragonAIController.transform.position - playerController.transform.position;
			newPlayerPosition.y = 0;
			newPlayerPosition.Normalize();
			// Example: player at (0,0,0), dragon at (3,1,4): the flattened direction is
			// (0.6,0,0.8), and times 1.7 it becomes (1.02,0,1.36).
			newPlayerPosition *= giveDishDistance;

			// Evaluated once and reused for the dragon's clip choice below.
			bool isInCafe = IsInCafeAndOverYoung();
			if (isInCafe)
			{
				// 爽やかモードの場合
				// IKの調整が聞き辛い方向になるように位置を設定するように反転させて入れる
				newPlayerPosition = -newPlayerPosition;

				// プレイヤーを動かないように移動させる
				playerController.GetComponent<Rigidbody>().MovePosition(new Vector3(dragonAIController.transform.position.x, playerController.transform.position.y, dragonAIController.transform.position.z) + newPlayerPosition);
			}
			else
			{
				// 爽やかモードでない場合
				// ドラゴンをプレイヤーの前に移動させる

				Vector3 warpPosition = new Vector3(playerController.transform.position.x, dragonAIController.transform.position.y, playerController.transform.position.z) + newPlayerPosition;
				// The dragon is warped in front of the player only if a Walkable NavMesh point
				// lies within 0.5 units; otherwise it stays where it is.
				int areaMask = 1 << NavMesh.GetAreaFromName("Walkable");
				NavMeshHit navMeshHit = new NavMeshHit();
				if(NavMesh.SamplePosition(warpPosition, out navMeshHit, 0.5f, areaMask))
				{
					// Warps to the computed point, not to navMeshHit.position.
					dragonAIController.GetComponent<NavMeshAgent>().Warp(warpPosition); 
				}
			}

			// +++ 料理のアニメーション再生 +++

			// イベント開始
			playerEventAnimationHelper.EventStart();
			
			// 体の向きを変えるオブジェクトの指定
			playerEventAnimationHelper.LookAtTarget(dragonAIController.transform);

			// プレイヤーの食事用アニメーションに変える
			switch (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase)
			{
				case DragonStatus.DragonPhase.Baby:
					// The player's clip depends only on phase; Baby and Boy share "@Feed01", and
					// Young and Adult share "@Feed04".
					playerEventAnimationHelper.ChangeAnimation(giveDish01AnimationName, false, true, true, true);
					break;

				case DragonStatus.DragonPhase.Boy:
					playerEventAnimationHelper.ChangeAnimation(giveDish02AnimationName, false, true, true, true);
					break;

				case DragonStatus.DragonPhase.Young:
					playerEventAnimationHelper.ChangeAnimation(giveDish03AnimationName, false, true, true, true);
					break;

				case DragonStatus.DragonPhase.Adult:
					playerEventAnimationHelper.ChangeAnimation(giveDish04AnimationName, false, true, true, true);
					break;
			}

			// 料理を持つアニメーションを変更後に、アニメーションが終わった時のコールバックを登録しないとコールバックが呼ばれない
			playerEventAnimationHelper.OnAnimationFinished += OnGiveDishAnimationFinished;

			// イベント開始
			dragonEventAnimationHelper.EventStart();

			// ドラゴンの食事用アニメーションに変える
			if (isInCafe)
			{
				// 爽やかモードの場合
				dragonEventAnimationHelper.ChangeAnimation(cafeEatAnimationName, false, true, false, true);
			}
			else
			{
				// 爽やかモードでない場合
				dragonEventAnimationHelper.LookAtTarget(playerController.transform);
				// Only outside the cafe case does the dragon turn toward the player.
				dragonEventAnimationHelper.ChangeAnimation(eatAnimationName, false, true, false, true);
			}

			// 料理を食べるアニメーション変更後に、アニメーションが終わった時のコールバックを登録しないとコールバックが呼ばれない
			dragonEventAnimationHelper.OnAnimationFinished += OnEatAnimationFinished;

			// Cleared only after both clips and callbacks are set, so CallCancel stays blocked
			// during setup.
			isGiveDishCoroutineStarted = false;
		}

		/// <summary>
		/// 料理を与えるのが寄ってきた後の状態変更範囲であるかの判定
		/// </summary>
		/// <returns>true:範囲内, false:範囲外</returns>
		private bool IsInCafeAndOverYoung()
		{
			// True only for a Young or Adult dragon while not in the field.
			return (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Young ||
				SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Adult) &&
				SceneSequencer.IsInField() == false;
		}
	}
}
