/*
 * Turns the parent animal into a catchable point. If the animal is already tamed at Start, the
 * point destroys itself. Otherwise the point stays enabled only while the animal is untamed, and
 * the action button plays a pick-up animation. When that clip ends, a localized log line is added,
 * the animal is marked tamed, a Tamagodori is switched to its Caught state and an erase effect is
 * spawned. A coroutine then waits for the Tamagodori animation to finish before destroying the
 * animal and playing a jingle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionPointCatch : FieldAction
	{

		private static readonly string PickUpAnimName = "@PickUp";

		[SerializeField]
		private LocalizedTextReference textReference;

		[SerializeField]
		private GameObject eraseEffectPrefab;

		private FieldActionManager fieldActionManager;
		private EventAnimationHelper eventAnimationHelper;
		private FieldAnimalBase animal;

		//==========================================================================================
		void Start()
		{
			animal = GetComponentInParent<FieldAnimalBase>();

			// An already-tamed animal returns before the helper is created, so OnDestroy has to
			// check the helper for null.
			if (animal.IsTamed)
			{
				Destroy(gameObject);
				return;
			}

			fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");

			eventAnimationHelper = new EventAnimationHelper();
			eventAnimationHelper.Setup();

			eventAnimationHelper.OnAnimationFinished += OnFinished;
		}

		//==========================================================================================
		void OnDestroy()
		{
			if (eventAnimationHelper != null)
			{
				eventAnimationHelper.OnAnimationFinished -= OnFinished;
			}
		}

		//==========================================================================================
		void Update()
		{
			bool isDisplay = !animal.IsTamed;

			// Disables the point as soon as the animal becomes tamed, including when
			// FieldActionEnd sets it.
			if (IsLocalEnable != isDisplay)
			{
				IsLocalEnable = isDisplay;
			}

			if (!IsActive)
			{
				return;
			}

			if (!eventAnimationHelper.IsGrounded)
			{
				return;
			}

			// アクションキー検知
			if (!IsRunning && InputHelper.GetButtonDown(InputAlias.Action))
			{
				// IsRunning blocks repeat presses until FieldActionEnd clears it.
				IsRunning = true;
				eventAnimationHelper.EventStart();
				eventAnimationHelper.LookAtTarget(transform);
				eventAnimationHelper.ChangeAnimation(PickUpAnimName, true, false, false, true);
			}

			// Runs only while the point is active and the player is grounded, after any new event
			// has been started.
			eventAnimationHelper.Update();
		}

		//==========================================================================================
		private void OnFinished(string clipName)
		{
			if (clipName == PickUpAnimName)
			{
				FieldActionEnd();
			}
		}

		//==========================================================================================
		private void FieldActionEnd()
		{
			string message = LocalizedTextRepository.Find(textReference);
			Sprite actionLogIcon = SingletonMonoBehaviour<ActionLogWindow>.Instance.ActionLogSprite.TamagodoriIcon;
			SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, actionLogIcon);

			// Once tamed, the next Update turns IsLocalEnable off.
			animal.IsTamed = true;

			eventAnimationHelper.EventEnd(false, true);
			IsRunning = false;

			// 捕まえたたまごっちのビームを出す
			Tamagodori tamagodori = animal as Tamagodori;
			if (tamagodori)
			{
				tamagodori.ChangeState(Tamagodori.State.Caught);
			}

			// 消滅エフェクトを出す
			if (eraseEffectPrefab)
			{
				Instantiate(eraseEffectPrefab, transform.position, transform.rotation);
			}

			StartCoroutine(WaitAnimalDestroy());
		}
		//==========================================================================================
		// アニメーション終了を待ってからとったたまごっちを削除する
		private IEnumerator WaitAnimalDestroy()
		{
			// Skips one frame, then polls the Tamagodori animation every frame. Animals that are
			// not Tamagodori are not destroyed here.
			yield return null;
			Tamagodori tamagodori = animal as Tamagodori;
			if (tamagodori)
			{
				while (!tamagodori.IsAnimationFinished())
				{
					yield return null;
				}
				Destroy(animal.gameObject);
				// BGMを重ねる
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, "JingleImportant");
			}
		}
	}
}
