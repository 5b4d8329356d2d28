/*
 * Turns the Whistle button into one of two actions. Near the dragon, player and current dragon
 * play a paired friendship animation; in the field, when the dragon is too far, the player plays a
 * call animation that the dragon reacts to. Two EventAnimationHelper instances drive the player's
 * and the dragon's event animations, and their finish events hand control back to each side.
 * Starting a friendship disables both controllers and IK look-at, snaps the player to a
 * phase-dependent distance from the dragon, and requests a look-at refresh on the next Update.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace BRIMELIN
{
	public class DragonCallController : MonoBehaviour
	{
		private const string playerCallAnimationName = "@Call";

		private const string playerFriendship01AnimationName = "@Friendship01";

		private const string playerFriendship02AnimationName = "@Friendship02";

		private const string playerFriendshipRare01AnimationName = "@Friendship03";

		private const string playerFriendshipRare02AnimationName = "@Friendship04";

		private const string dragonFriendshipAnimationName = "@Friendship01";

		private const string dragonFriendshipRareAnimationName = "@Friendship02";

		private const string dragonFriendshipCafeAnimationName = "@Friendship03";

		private PlayerController playerController;

		private EventAnimationHelper playerEventAnimationHelper;

		private EventAnimationHelper dragonEventAnimationHelper;

		/// <summary>
		/// Distances, indexed by the phase's integer value, at which the player is placed from the
		/// dragon: normal and rare field actions, then actions outside the field.
		/// </summary>
		[SerializeField]
		private float[] friendshipActionDistance = new float[4]
		{
			0.42f,
			0.8f,
			1.1f,
			1.5f
		};

		[SerializeField]
		private float[] friendshipRareActionDistance = new float[4]
		{
			0.38f,
			0.65f,
			1.28f,
			1.75f
		};

		[SerializeField]
		private float[] friendshipCafeActionDistance = new float[4]
		{
			0.42f,
			0.8f,
			1.1f,
			1.28f
		};

		/// <summary>
		/// Added to the placement distance to get the trigger range; phase value 1 in the field
		/// normally gives 0.8 + 0.5 = 1.3.
		/// </summary>
		[SerializeField]
		private float friendshipActionMargin = 0.5f;

		[SerializeField]
		private float rareActionRate = 0.1f;

		/// <summary>
		/// Set when a friendship starts so the next Update repeats both LookAtTarget calls, then
		/// cleared.
		/// </summary>
		private bool isRequestLookAt;

		protected void Start()
		{
			playerController = GetComponent<PlayerController>();
			playerEventAnimationHelper = new EventAnimationHelper();
			playerEventAnimationHelper.Setup();
			playerEventAnimationHelper.OnAnimationFinished += OnPlayerActionFinished;
			dragonEventAnimationHelper = new EventAnimationHelper();
			// The dragon helper is set up later, with whichever dragon is current when a
			// friendship starts.
			dragonEventAnimationHelper.OnAnimationFinished += OnDragonActionFinished;
		}

		protected void OnDestroy()
		{
			if (playerEventAnimationHelper != null)
			{
				playerEventAnimationHelper.OnAnimationFinished -= OnPlayerActionFinished;
			}
			if (dragonEventAnimationHelper != null)
			{
				dragonEventAnimationHelper.OnAnimationFinished -= OnDragonActionFinished;
			}
		}

		protected void Update()
		{
			playerEventAnimationHelper.Update();
			dragonEventAnimationHelper.Update();
			if (isRequestLookAt)
			{
				playerEventAnimationHelper.LookAtTarget(SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon().transform);
				if (SceneSequencer.IsInField() || !IsOverYoung())
				{
					dragonEventAnimationHelper.LookAtTarget(playerController.transform);
				}
				isRequestLookAt = false;
			}
			// There is no whistle reaction while cafe work runs, while either side lacks control,
			// or while the player rides or the dragon sleeps, is missing or is being changed.
			if ((!SingletonMonoBehaviour<PlayableCafeWorks>.IsNullInstance && SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsWorking) || !playerController.IsEnableControll || SingletonMonoBehaviour<DragonStatus>.Instance.IsRide || SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon() == null || !SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController().IsEnableControll || SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep || SingletonMonoBehaviour<DragonStatus>.Instance.IsRequestDragonChange || !InputHelper.GetButtonDown(InputAlias.Whistle))
			{
				return;
			}
			// With rareActionRate 0.1, about one whistle in ten picks the rare variant; the choice
			// only has an effect in the field.
			bool isRareAction = Random.Range(0f, 1f) < rareActionRate;
			Transform transform = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon().transform;
			DragonAIController currentDragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			Vector3 vector = playerController.transform.position - transform.position;
			float actionDistance = ((!SceneSequencer.IsInField()) ? friendshipCafeActionDistance[(int)SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase] : (isRareAction ? friendshipRareActionDistance[(int)SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase] : friendshipActionDistance[(int)SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase]));
			// The player must be less than 0.5 above the dragon and within actionDistance +
			// friendshipActionMargin.
			bool isPlayerNotAbove = vector.y < 0.5f;
			float magnitude = vector.magnitude;
			if (isPlayerNotAbove && magnitude < actionDistance + friendshipActionMargin)
			{
				dragonEventAnimationHelper.Setup(SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon());
				// Skips this whistle while the dragon's animator is in a transition.
				if (dragonEventAnimationHelper.IsInTransition())
				{
					return;
				}
				// For Young or Adult outside the field, the player is placed along the dragon's
				// forward; otherwise along the flat direction from dragon to player.
				if (!SceneSequencer.IsInField() && IsOverYoung())
				{
					vector = transform.forward;
				}
				else
				{
					vector.y = 0f;
					vector.Normalize();
				}
				vector *= actionDistance;
				// Keeps the player's height and uses the dragon's x and z; a dragon at the origin
				// and a player at (0.6,0.2,0.8) with distance 0.8 give (0.48,0.2,0.64).
				playerController.GetComponent<Rigidbody>().MovePosition(new Vector3(transform.position.x, playerController.transform.position.y, transform.position.z) + vector);
				playerController.IsEnableControll = false;
				// Player and dragon look-at IK weights are set to 0 for the event.
				playerController.GetComponentInChildren<LookAtIK>().solver.IKPositionWeight = 0f;
				currentDragonAIController.ResetState();
				currentDragonAIController.IsEnableControll = false;
				transform.GetComponent<DragonFinalIKLookAt>().enabled = false;
				transform.GetComponentInChildren<LookAtIK>().solver.IKPositionWeight = 0f;
				playerEventAnimationHelper.EventStart();
				playerEventAnimationHelper.LookAtTarget(transform.transform);
				// Player clip: a rare action in the field uses @Friendship03 when the dragon is
				// not Young or Adult and @Friendship04 when it is; otherwise @Friendship01 or
				// @Friendship02 by the same split.
				if (isRareAction && SceneSequencer.IsInField())
				{
					if (!IsOverYoung())
					{
						playerEventAnimationHelper.ChangeAnimation("@Friendship03", false, true, true, true);
					}
					else
					{
						playerEventAnimationHelper.ChangeAnimation("@Friendship04", false, true, true, true);
					}
				}
				else if (!IsOverYoung())
				{
					playerEventAnimationHelper.ChangeAnimation("@Friendship01", false, true, true, true);
				}
				else
				{
					playerEventAnimationHelper.ChangeAnimation("@Friendship02", false, true, true, true);
				}
				dragonEventAnimationHelper.EventStart();
				if (SceneSequencer.IsInField() || !IsOverYoung())
				{
					dragonEventAnimationHelper.LookAtTarget(playerController.transform);
				}
				// Dragon clip: outside the field, @Friendship01, or @Friendship03 for Young or
				// Adult; in the field, @Friendship02 when rare, else @Friendship01.
				if (!SceneSequencer.IsInField())
				{
					if (!IsOverYoung())
					{
						dragonEventAnimationHelper.ChangeAnimation("@Friendship01", false, true, true, true);
					}
					else
					{
						dragonEventAnimationHelper.ChangeAnimation("@Friendship03", false, true, true, true);
					}
				}
				else if (isRareAction)
				{
					dragonEventAnimationHelper.ChangeAnimation("@Friendship02", false, true, true, true);
				}
				else
				{
					dragonEventAnimationHelper.ChangeAnimation("@Friendship01", false, true, true, true);
				}
				isRequestLookAt = true;
			}
			else if (SceneSequencer.IsInField())
			{
				playerEventAnimationHelper.EventStart();
				playerEventAnimationHelper.LookAtTarget(transform.transform);
				playerEventAnimationHelper.ChangeAnimation("@Call", false, true, true, true);
				currentDragonAIController.PlayerCallReact();
			}
		}

		public void OnPlayerActionFinished(string clipName)
		{
			// Matches by substring, so any finished clip whose name contains one of these names
			// ends the player's event.
			if (clipName.IndexOf("@Call") >= 0 || clipName.IndexOf("@Friendship01") >= 0 || clipName.IndexOf("@Friendship02") >= 0 || clipName.IndexOf("@Friendship03") >= 0 || clipName.IndexOf("@Friendship04") >= 0)
			{
				playerController.IsEnableControll = true;
				playerEventAnimationHelper.EventEnd(false, true);
			}
		}

		public void OnDragonActionFinished(string clipName)
		{
			// Ends the dragon's event, restores its look-at and control, resets its state, shows
			// joy and records a communication with DragonStatus.
			if (clipName.IndexOf("@Friendship01") >= 0 || clipName.IndexOf("@Friendship02") >= 0 || clipName.IndexOf("@Friendship03") >= 0)
			{
				Transform transform = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon().transform;
				dragonEventAnimationHelper.EventEnd(false, true);
				transform.GetComponent<DragonFinalIKLookAt>().enabled = true;
				DragonAIController component = transform.GetComponent<DragonAIController>();
				component.IsEnableControll = true;
				component.ResetState();
				component.PlayEmotionEffect(DragonAIController.EmotionEffectType.Joy);
				SingletonMonoBehaviour<DragonStatus>.Instance.Communication();
			}
		}

		/// <summary>
		/// True for the Young and Adult phases.
		/// </summary>
		private bool IsOverYoung()
		{
			if (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase != DragonStatus.DragonPhase.Young)
			{
				return SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Adult;
			}
			return true;
		}
	}
}
