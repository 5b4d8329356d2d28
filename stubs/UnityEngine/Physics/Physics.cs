// Stand-in for the Unity engine (UnityEngine.Physics, RaycastHit, QueryTriggerInteraction, LayerMask): ray and sphere casts against the colliders' world bounds, and the layer table.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2,
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector3 hitPoint;
		internal Vector3 hitNormal;
		internal float hitDistance;

		public Collider collider { get { return this.hitCollider; } }
		public Vector3 point { get { return this.hitPoint; } }
		public Vector3 normal { get { return this.hitNormal; } }
		public float distance { get { return this.hitDistance; } }
		public Transform transform { get { return this.hitCollider != null ? this.hitCollider.transform : null; } }
		public Rigidbody rigidbody { get { return this.hitCollider != null ? this.hitCollider.attachedRigidbody : null; } }
	}

	/// <summary>Layer numbers by name: Unity's built-in layers and the user layers the game's code names.</summary>
	public struct LayerMask
	{
		static readonly string[] names = BuildNames();

		int mask;

		static string[] BuildNames()
		{
			// The layer names are fixed in this stub, while Unity reads them from the project's
			// tag and layer settings. A layer left unnamed here gives -1 from NameToLayer and an
			// empty string from LayerToName, as in Unity.
			var table = new string[32];
			table[0] = "Default";
			table[1] = "TransparentFX";
			table[2] = "Ignore Raycast";
			table[4] = "Water";
			table[5] = "UI";
			table[8] = "Ground";
			table[9] = "Player";
			table[10] = "MenuModel";
			return table;
		}

		public int value { get { return this.mask; } set { this.mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] != null && names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] ?? string.Empty : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			if (layerNames != null)
			{
				foreach (var layerName in layerNames)
				{
					int layer = NameToLayer(layerName);
					if (layer >= 0)
					{
						result |= 1 << layer;
					}
				}
			}
			return result;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		// ---- Raycast ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(origin, direction, 0f, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, 0f, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		// ---- SphereCast ----

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, radius, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		/// <summary>
		/// The nearest collider whose bounds (grown by radius) the ray enters within maxDistance.
		/// Colliders the cast starts inside are not hit, as in Unity.
		/// </summary>
		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			hitInfo = default(RaycastHit);
			var dir = direction.normalized;
			if (dir.sqrMagnitude <= 0f)
			{
				return false;
			}
			bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			bool found = false;
			float best = maxDistance;
			foreach (var collider in PhysicsWorld.LiveColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !hitTriggers))
				{
					continue;
				}
				// Hits are tested against the collider's axis-aligned world box, grown by the
				// radius on every side, rather than against its true shape as in Unity. So
				// spheres, capsules and rotated boxes are hit where their box is, and a sphere
				// cast meets square corners.
				var box = collider.bounds;
				var min = box.min - new Vector3(radius, radius, radius);
				var max = box.max + new Vector3(radius, radius, radius);
				float enter;
				Vector3 normal;
				if (EnterBox(origin, dir, min, max, out enter, out normal) && enter <= best)
				{
					found = true;
					best = enter;
					hitInfo.hitCollider = collider;
					hitInfo.hitDistance = enter;
					hitInfo.hitNormal = normal;
					hitInfo.hitPoint = origin + dir * enter - normal * radius;
				}
			}
			return found;
		}

		/// <summary>Slab test: the distance at which the ray enters the box from outside and the face normal there.</summary>
		static bool EnterBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float enter, out Vector3 normal)
		{
			enter = 0f;
			normal = Vector3.zero;
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			int nearAxis = -1;
			float nearSign = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis];
				float d = dir[axis];
				if (System.Math.Abs(d) < 1e-8f)
				{
					if (o < min[axis] || o > max[axis])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - o) / d;
				float t2 = (max[axis] - o) / d;
				float sign = -1f;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					sign = 1f;
				}
				if (t1 > near)
				{
					near = t1;
					nearAxis = axis;
					nearSign = sign;
				}
				far = System.Math.Min(far, t2);
				if (near > far)
				{
					return false;
				}
			}
			if (nearAxis < 0 || near < 0f)
			{
				return false;
			}
			enter = near;
			var n = Vector3.zero;
			n[nearAxis] = nearSign;
			normal = n;
			return true;
		}
	}
}
