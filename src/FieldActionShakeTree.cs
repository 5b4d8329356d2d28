/*
 * Runs a fruit tree that drops one item when shaken. Start spawns the tree models and, when
 * FieldDropItemParam has a spawn point, takes its drop condition and sets each model's IsEmpty
 * bool from it. The point is disabled while that condition says the player's fruit is taken.
 * Shaking plays the collect animation and triggers the first model. When the clip ends, an item is
 * spawned near the tree if fruit remains, the fruit is marked picked, and the models' IsEmpty
 * bools are refreshed.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class FieldActionShakeTree : FieldAction
	{

		private static readonly string shakeAnimationName = "@Collect";

		private static readonly int GetParamNameHash = Animator.StringToHash("GetTrigger");
		private static readonly int EmptyParamNameHash = Animator.StringToHash("IsEmpty");

		[SerializeField]
		private GameObject[] modelPrefabs;

		[SerializeField]
		private GameObject generateObject;

		[SerializeField]
		private Vector3 generatePositionOffset;

		[SerializeField]
		private Vector3 generatePositionRandomRange;

		private EventAnimationHelper eventAnimationHelper;
		private Animator[] modelAnimators;
		/// <summary>
		/// Stays null when FieldDropItemParam has no spawn point; then the tree is always enabled
		/// and shaking it drops nothing.
		/// </summary>
		private FieldDropItemCondition fieldDropItemCondition = null;
		private FieldActionManager fieldActionManager;

		public GameObject[] ModelPrefabs { get { return modelPrefabs; } }
		public Animator[] ModelAnimators { get { return modelAnimators; } }

		//==========================================================================================
		public void GetTrigger()
		{
			// Fires the same trigger as a shake, on the first model only.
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
		void Start()
		{
			eventAnimationHelper = new EventAnimationHelper();
			eventAnimationHelper.Setup();

			eventAnimationHelper.OnAnimationFinished += OnFinished;

			if (!modelPrefabs.IsNullOrEmpty())
			{
				modelAnimators = new Animator[modelPrefabs.Length];

				for (int i = 0; i < modelPrefabs.Length; ++i)
				{
					GameObject obj = Instantiate<GameObject>(modelPrefabs[i], transform.position, transform.rotation, transform);
					modelAnimators[i] = obj.GetComponent<Animator>();
				}
			}

			// 実ったアイテムの取得状態によってツリーが最初から空っぽならStart時点で見た目を設定しておく
			var fieldDropItemParam = GetComponent<FieldDropItemParam>();

			if (fieldDropItemParam.SpawnPoint)
			{
				fieldDropItemCondition = SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance.GetCondition(fieldDropItemParam.SpawnPoint);

				if (!modelAnimators.IsNullOrEmpty())
				{
					foreach (Animator a in modelAnimators)
					{
						if (a == null)
						{
							continue;
						}

						a.SetBool(EmptyParamNameHash, fieldDropItemCondition.IsEmptyFruitsForPlayer());
					}
				}
			}

			fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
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
			// Unlike the checks below, this runs every frame, so an animation already in progress
			// keeps advancing even when the point is disabled.
			eventAnimationHelper.Update();

			// 実ったアイテムが取得済みの場合はアクションなし
			if(fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForPlayer())
			{
				// Keeps the point disabled while the player's fruit is taken, and skips input.
				IsLocalEnable = false;
				return;
			}
			IsLocalEnable = true;

			// アクション許可されていなければ押してもアクションなし
			if (!IsActive)
			{
				return;
			}

			// 着地していない場合はブロック
			if (!eventAnimationHelper.IsGrounded)
			{
				return;
			}

			// 起動中ならキーフラグを受け付けない
			if (IsRunning)
			{
				return;
			}

			// アクションキー検知
			if (InputHelper.GetButtonDown(InputAlias.Action))
			{
				eventAnimationHelper.EventStart();
				eventAnimationHelper.LookAtTarget(transform);
				eventAnimationHelper.ChangeAnimation(shakeAnimationName, true, false, false, true);

				if (!modelAnimators.IsNullOrEmpty())
				{
					Animator animator = modelAnimators[0];
					if (animator)
					{
						animator.SetTrigger(GetParamNameHash);
					}
				}

				// Cleared in FieldActionEnd.
				IsRunning = true;
			}
		}

		//==========================================================================================
		public void OnFinished(string clipName)
		{
			// Uses a substring match, so any clip whose name contains the collect name ends the
			// action.
			if (clipName.IndexOf(shakeAnimationName) >= 0)
			{
				FieldActionEnd();
			}
		}

		private void FieldActionEnd()
		{
			eventAnimationHelper.EventEnd(false, true);

			if (fieldDropItemCondition != null && !fieldDropItemCondition.IsEmptyFruitsForPlayer())
			{
				// 生成位置をランダム
				float x = Random.Range(-generatePositionRandomRange.x, generatePositionRandomRange.x);
				float z = Random.Range(-generatePositionRandomRange.z, generatePositionRandomRange.z);

				// The Y of the random range is ignored. Example: with a range of (1, 0, 2) and an
				// offset of (0, 1, 0), the item lands between -1 and 1 in X, between -2 and 2 in
				// Z, and exactly 1 above the tree.
				Vector3 offset = generatePositionOffset + new Vector3(x, 0.0f, z);

				Vector3 pos = transform.position + offset;
				GameObject obj = Instantiate(generateObject, pos, transform.rotation);

				// ツリーの親と同じ親を設定
				obj.transform.SetParent(transform.parent);

				FoodstuffSpawner item = obj.GetComponent<FoodstuffSpawner>();
				// The generated object must carry a FoodstuffSpawner, which is given the drop
				// condition's spawn point.
				item.SpawnPoint = fieldDropItemCondition.SpawnPoint.spawnPoint;

				// Once the fruit is picked, the refresh below and the next Update both see the
				// tree's new empty state.
				fieldDropItemCondition.PickFruitsForPlayer();

				if (!modelAnimators.IsNullOrEmpty())
				{
					foreach(Animator a in modelAnimators)
					{
						if (a == null)
						{
							continue;
						}

						a.SetBool(EmptyParamNameHash, fieldDropItemCondition.IsEmptyFruitsForPlayer());
					}
				}
			}

			// Cleared whether or not an item was spawned.
			IsRunning = false;
		}
	}
}
