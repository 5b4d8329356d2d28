/*
 * Creates an action point instance from a prefab only while this spot is visible to the main
 * camera or inside its nearest distance band. After the game-start loading ends, and unless a
 * ConditionChecker here is already destroyed, it registers one bounding sphere in a CullingGroup.
 * The group uses distance bands from the camera's PlacementVisibleRange. When the spot becomes
 * visible, the prefab is instantiated as a child, the listed components are copied from this
 * object into it, and the originals are disabled. When the spot leaves view, the instance is
 * destroyed. OnDestroy destroys the instance and disposes the group.
 */
using System.Collections;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN
{
	public class FieldActionPointGenerator : MonoBehaviour, ISerializationCallbackReceiver
	{
		[SerializeField]
		private GameObject actionPointPrefab;

		/// <summary>
		/// For each type, values go from this object's component to the component of the same type
		/// on the new instance; a type missing on either side is skipped.
		/// </summary>
		static readonly System.Type[] CopyTypes = new System.Type[]
			{
			typeof(FoodstuffSpawner),
			typeof(RecipeFragmentSpawner),
			typeof(FishingPointParam),
			typeof(AttackObjectParam),
			typeof(FieldDropItemParam),
			typeof(ScalesFragmentSpawner),
			};

		/// <summary>
		/// The last visibility that was applied. It starts false, so the first visible event
		/// creates the instance.
		/// </summary>
		private bool isVisible;
		private GameObject obj;
		private CullingGroup cullingGroup;
		private BoundingSphere[] boundingSpheres;

		void Start()
		{
			StartCoroutine(CreateFieldActionPoint());
		}

		void OnDestroy()
		{
			if (obj != null)
			{
				Destroy(obj);
				obj = null;
			}
			if (cullingGroup != null)
			{
				cullingGroup.onStateChanged -= OnStateChanged;
				cullingGroup.Dispose();
				cullingGroup = null;
			}
		}

		IEnumerator CreateFieldActionPoint()
		{
			while(SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
			{
				yield return null;
			}
			// 生成前に必要条件を満たしていなければ作らない
			var checker = GetComponent<ConditionChecker>();
			if (checker && checker.IsDestroyed)
			{
				yield break;
			}

			var visibleRange = Camera.main.GetComponent<PlacementVisibleRange>();
			boundingSpheres = new BoundingSphere[1];
			// The sphere's position is taken once here, so moving this object later does not move
			// the culling sphere.
			boundingSpheres[0].position = transform.position;
			boundingSpheres[0].radius = 0.5f;
			cullingGroup = new CullingGroup();
			cullingGroup.targetCamera = Camera.main;
			cullingGroup.SetDistanceReferencePoint(visibleRange.CenterTransform);
			cullingGroup.SetBoundingDistances(visibleRange.Distances);
			cullingGroup.SetBoundingSpheres(boundingSpheres);
			cullingGroup.SetBoundingSphereCount(boundingSpheres.Length);
			cullingGroup.onStateChanged += OnStateChanged;
		}

		void OnStateChanged(UnityEngine.CullingGroupEvent cullingGroupEvent)
		{
			bool isVisible = cullingGroupEvent.isVisible;

			int currentDistance = cullingGroupEvent.currentDistance;
			// Inside the nearest band the spot counts as visible even when the camera does not see
			// it, so nearby points keep their instance.
			if (currentDistance == PlacementVisibleRange.DistanceInsideNear)
			{
				isVisible = true;
			}

			if (this.isVisible == isVisible)
			{
				return;
			}

			this.isVisible = isVisible;

			if (this.isVisible && obj == null)
			{
				obj = Instantiate<GameObject>(actionPointPrefab, transform.position, transform.rotation, transform);
				// The instance takes the generator's name.
				obj.name = name;

				foreach (var type in CopyTypes)
				{
					CopyComponent(ref obj, type);	
				}
				{
					var animaChecker = GetComponent<AnimalConditionChecker>();
					if (animaChecker)
					{
						var pickup = obj.GetComponent<FieldActionPickUp>();
						var spawnPoint = animaChecker.SpawnPoint;
						if(pickup && spawnPoint && spawnPoint.colorData)
						{
							var go = spawnPoint.colorData.pickUpModelPrefab;
							if (go)
							{
								// Replaces the first entry of the pickup's ModelPrefabs array with
								// the spawn point's color-specific model.
								pickup.ModelPrefabs[0] = go;
							}
						}

					}
				}
			}
			else if (!this.isVisible && obj != null)
			{
				Destroy(obj);
				obj = null;
			}
		}
		
		MonoBehaviour CopyComponent(ref GameObject obj, System.Type type)
		{
			MonoBehaviour original = GetComponent(type) as MonoBehaviour;
			if (original == null)
			{
				return null;
			}
			MonoBehaviour target = obj.GetComponent(type) as MonoBehaviour;
			if (target == null)
			{
				return null;
			}
			// The original is disabled only when both components exist.
			original.enabled = false;
			return target.CopyComponent<MonoBehaviour>(original, false);
		}

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
		}
	}
}
