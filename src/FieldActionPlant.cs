/*
 * Runs a harvestable plant spot backed by a PlantSpawner on the same GameObject. Start wraps that
 * spawner in a PlantSpawnerHolder and waits until the spawner reports it is initialized. It then
 * spawns the model prefabs as children and caches their animators. Each frame it updates the
 * models when the spawner's empty state flips, and on the action button it pauses and opens an
 * info dialogue. Choosing harvest plays the pick-up animation; when that clip ends, items are
 * added, a result dialogue opens, and confirming it fades out, resets the spawner, ends the event
 * and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using DataTables;

namespace BRIMELIN
{
	public class FieldActionPlant : FieldAction
	{
		[SerializeField]
		private GameObject[] modelPrefabs;

		[SerializeField]
		private Vector3[] modelPositions;

		[SerializeField]
		private GameObject dialoguePrefab;

		[SerializeField]
		private GameObject infoDialoguePrefab;

		/// <summary>
		/// OnFinished compares clip names to this exactly, so only this clip ends the harvest.
		/// </summary>
		private static readonly string PickUpAnimName = "@PickUp02";
		/// <summary>
		/// The trigger is fired only on the first model's animator when a harvest starts.
		/// </summary>
		private static readonly int GetParamNameHash = Animator.StringToHash("GetTrigger");
		private static readonly int EmptyParamNameHash = Animator.StringToHash("IsEmpty");

		/// <summary>
		/// Set only as the last step of Initialize; until then Update returns at once, so no input
		/// or display refresh happens before the models exist.
		/// </summary>
		private bool isInitialized;
		private PlantSpawnerHolder spawnerHolder;

		private FieldActionManager fieldActionManager;
		private EventAnimationHelper eventAnimationHelper;
		/// <summary>
		/// One slot per modelPrefabs entry, in the same order. A slot is null when its prefab has
		/// no Animator, and the array stays null when modelPrefabs is empty.
		/// </summary>
		private Animator[] modelAnimators;

		public GameObject[] ModelPrefabs { get { return modelPrefabs; } }
		public Animator[] ModelAnimators { get { return modelAnimators; } }

		//==========================================================================================
		void Start()
		{
			// The holder must exist before the coroutine starts, because Initialize's wait polls
			// it from its first frame.
			spawnerHolder = PlantSpawnerHolder.Create(this);

			StartCoroutine(Initialize());
		}

		//==========================================================================================
		IEnumerator Initialize()
		{
			// HACK: FieldActionPlant および PlantSpawner の Start関数の呼び出し順を保証できないため、
			//       PlantSpawner 側の Start関数で FieldActionPlant を探して GameObject.SetActive で
			//       無効化しようとすると、その時点で FieldActionPlant側の Start関数が呼ばれておらず、
			//       以降の FieldActionPlant の処理が動かなくなるため、 PlantSpawner の初期化完了まで
			//       待機するようにした。
			yield return new WaitUntil(() =>
			{
				return spawnerHolder.IsInitialized();
			});

			fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");

			eventAnimationHelper = new EventAnimationHelper();
			eventAnimationHelper.Setup();
			// Paired with the unsubscribe in OnDestroy.
			eventAnimationHelper.OnAnimationFinished += OnFinished;

			if (!modelPrefabs.IsNullOrEmpty())
			{
				modelAnimators = new Animator[modelPrefabs.Length];

				for (int i = 0; i < modelPrefabs.Length; ++i)
				{
					GameObject obj = Instantiate<GameObject>(modelPrefabs[i], transform.position, transform.rotation, transform);
					// modelPositions is read with the same index as modelPrefabs, so when it is
					// non-empty it needs at least as many entries as modelPrefabs.
					if (!modelPositions.IsNullOrEmpty())
					{
						obj.transform.localPosition = modelPositions[i];
					}
					// May store null; UpdateDisplay skips null entries and StartPickUp checks the
					// first one.
					modelAnimators[i] = obj.GetComponent<Animator>();
				}
			}

			isInitialized = true;
		}

		//==========================================================================================
		void OnDestroy()
		{
			// The helper is created only after the spawner wait finishes, so it can still be null
			// if the object is destroyed earlier.
			if (eventAnimationHelper != null)
			{
				eventAnimationHelper.OnAnimationFinished -= OnFinished;
			}
		}

		//==========================================================================================
		void Update()
		{
			// 初期化が完了していなければ処理を行わない
			if (!isInitialized)
			{
				return;
			}

			// 標準ダイアログ表示中はブロックする
			if ((SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0))
			{
				// The info and result dialogues of this class both use the Standard type, so while
				// either is open this point neither refreshes its display nor takes input.
				return;
			}

			// Spawner状態が変化した場合、表示を更新する
			if (spawnerHolder.IsChangedDisplay())
			{
				// This refresh runs before the IsActive check, so the models follow the spawner's
				// state even while the action is not allowed here.
				spawnerHolder.UpdateDisplay();
			}

			// アクション不許可時はブロック
			if (!IsActive)
			{
				return;
			}

			// 着地していない場合はブロック
			if (!eventAnimationHelper.IsGrounded)
			{
				return;
			}

			// The helper is advanced only while the action is allowed and the player is grounded.
			eventAnimationHelper.Update();

			// アクションキー検知
			if (!IsRunning && InputHelper.GetButtonDown(InputAlias.Action))
			{
				// The pause is undone in InfoDialogCallBack, whichever button is chosen.
				SingletonMonoBehaviour<PauseManager>.Instance.Pause();
				CreateInfoDialog();
			}
		}

		//==========================================================================================
		private void StartPickUp()
		{
			// Set first so later action presses are ignored until OnEnterCallback clears it.
			IsRunning = true;

			eventAnimationHelper.EventStart();
			eventAnimationHelper.LookAtTarget(transform);
			eventAnimationHelper.ChangeAnimation(PickUpAnimName, true, false, false, true);

			if (!modelAnimators.IsNullOrEmpty())
			{
				Animator animator = modelAnimators[0];
				if (animator)
				{
					animator.SetTrigger(GetParamNameHash);
				}
			}
		}

		//==========================================================================================
		public void OnFinished(string clipName)
		{
			if (clipName == PickUpAnimName)
			{
				FieldActionEnd();
			}
		}

		//==========================================================================================
		private void FieldActionEnd()
		{
			// 取得したアイテムをアイテム所持一覧へ追加
			spawnerHolder.Spawner.AddItemDataList();

			// This pause stays in effect until the result dialogue is confirmed and
			// OnEnterCallback's fade-out completes.
			SingletonMonoBehaviour<PauseManager>.Instance.Pause();

			CreateDialog();
		}

		void CreateInfoDialog()
		{
			DialogueElementPlantInfo dialogue = new DialogueElementPlantInfo();
			dialogue.SetOnEnterCallback(InfoDialogCallBack);
			// Passes the spawner's Condition to the info dialogue.
			dialogue.condition = spawnerHolder.Spawner.Condition;
			dialogue.Prefab = infoDialoguePrefab;
			SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(dialogue, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
		}

		void InfoDialogCallBack(int value)
		{
			// Any other button only resumes, so no harvest starts and IsRunning stays false.
			if (value == DialoguePopupPlantInfo.HarvestButtonIndex)
			{
				StartPickUp();
			}
			SingletonMonoBehaviour<PauseManager>.Instance.Resume();
		}

		private void CreateDialog()
		{
			DialogueElement dialogue = new DialogueElement();
			dialogue.Prefab = dialoguePrefab;
			dialogue.SetOnEnterCallback(OnEnterCallback);
			SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(dialogue, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
		}

		private void OnEnterCallback(int value)
		{
			// These steps run only when the fade-out completes, so the spawner reset and the end
			// of the event happen while the screen is dark. After that, IsRunning is cleared and
			// the screen fades back in.
			System.Action nextAction = () =>
			{
				// ポーズを解除（ポーズウィンドウが出ているかもしれないので）
				SingletonMonoBehaviour<PauseManager>.Instance.Resume();

				// スポーンしているアイテムを非表示にして、必要なら表示状態を再設定
				spawnerHolder.Spawner.ResetFoodstuffs();

				eventAnimationHelper.EventEnd(false, true);
				IsRunning = false;

				SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, null);
			};
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, nextAction);
		}

		#region PlantSpawnerHolder

		/// <summary>
		/// FieldActionPlantとPlantSpawner間をConditionCheckerタイプ非依存でやり取りできるようにするクラス
		/// </summary>
		private class PlantSpawnerHolder : SpawnerHolder
		{
			private FieldActionPlant owner;
			private PlantSpawner spawner;

			/// <summary>
			/// Starts false. If the spawner is already empty on the first check, IsChangedDisplay
			/// reports a change and the models switch to their empty look. If it is not empty,
			/// nothing changes until it becomes empty.
			/// </summary>
			private bool isEmptyOld;


			//--------------------------------------------
			public PlantSpawnerHolder(FieldActionPlant owner, PlantSpawner spawner)
			{
				this.owner = owner;
				this.spawner = spawner;
			}

			//--------------------------------------------
			public PlantSpawner Spawner { get { return spawner; } }

			//--------------------------------------------
			// 生成関数
			public static PlantSpawnerHolder Create(FieldActionPlant owner)
			{
				// Only the same GameObject is searched; without a PlantSpawner the result is null.
				var spawner = owner.GetComponent<PlantSpawner>();

				if (spawner != null)
				{
					return new PlantSpawnerHolder(owner, spawner);
				}

				return null;
			}

			//--------------------------------------------
			public override bool IsInitialized()
			{
				return spawner.IsInitialized();
			}

			//--------------------------------------------
			public override bool IsLocalEnable()
			{
				// The point is enabled locally only while the spawner still has foodstuffs.
				return (!spawner.IsEmptyFoodstuffs());
			}

			//--------------------------------------------
			public override bool IsEmpty()
			{
				return spawner.IsEmptyFoodstuffs();
			}

			//--------------------------------------------
			public override bool IsChangedDisplay()
			{
				// Reports each flip only once. Example: the stored state is false and the spawner
				// becomes empty, so the state is stored as true and the method returns true; the
				// next call returns false until the spawner refills.
				bool isEmpty = spawner.IsEmptyFoodstuffs();

				if (isEmptyOld != isEmpty)
				{
					isEmptyOld = isEmpty;
					return true;
				}
				else
				{
					return false;
				}
			}

			//--------------------------------------------
			public override void UpdateDisplay()
			{
				bool isEmpty = spawner.IsEmptyFoodstuffs();

				// Each model takes one of two paths. An animator without an IsEmpty parameter has
				// its whole GameObject hidden while the spawner is empty. An animator with the
				// parameter stays visible and has the bool set to the spawner's empty state.
				if (!owner.modelAnimators.IsNullOrEmpty())
				{
					foreach (Animator a in owner.modelAnimators)
					{
						if (a == null)
						{
							continue;
						}

						// "IsEmpty" パラメータの有無で2択
						if (!a.HasParameter(EmptyParamNameHash))
						{
							// モデルの表示/非表示
							a.gameObject.SetActive(!isEmpty);
						}
						else
						{
							// パラメータ設定
							a.SetBool(EmptyParamNameHash, isEmpty);
						}
					}
				}
			}
		}
		#endregion PlantSpawnerHolder

	}
}
