// Stand-in for the Unity engine (the physics simulation behind UnityEngine.Physics): at each fixed step it integrates the rigidbodies, finds overlapping collider bounds, pushes dynamic bodies out of solid colliders and sends OnTrigger*/OnCollision* messages. Not Unity API.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		sealed class Pair
		{
			public Collider a;
			public Collider b;
			public bool trigger;
		}

		const float Touch = 1e-4f;

		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();
		static int nextId;

		static PhysicsWorld()
		{
			PlayerLoopHooks.PhysicsStep += Step;
			PlayerLoopHooks.EngineReset += Reset;
		}

		static void Reset()
		{
			colliders.Clear();
			bodies.Clear();
			touching.Clear();
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Physics.queriesHitTriggers = true;
		}

		/// <summary>Active and in a loaded scene (prefabs are not part of the world).</summary>
		internal static bool InWorld(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return false;
			}
			var scene = go.RootScene;
			return scene != null && scene.isLoaded;
		}

		internal static void Register(Collider collider)
		{
			collider.PhysicsId = ++nextId;
			colliders.Add(collider);
		}

		internal static void Register(Rigidbody body)
		{
			bodies.Add(body);
		}

		/// <summary>Enabled colliders on active objects (destroyed ones are dropped from the registry).</summary>
		internal static List<Collider> LiveColliders()
		{
			colliders.RemoveAll(c => c == null);
			var result = new List<Collider>();
			foreach (var collider in colliders)
			{
				if (collider.IsLive)
				{
					result.Add(collider);
				}
			}
			return result;
		}

		static Rigidbody BodyOf(Collider collider)
		{
			var body = collider.attachedRigidbody;
			return body != null && body.IsLive ? body : null;
		}

		/// <summary>
		/// Pairs count as touching when their axis-aligned boxes overlap or come within Touch of
		/// each other, whereas Unity tests the colliders' actual shapes.
		/// </summary>
		static bool Overlap(Bounds a, Bounds b)
		{
			var amin = a.min;
			var amax = a.max;
			var bmin = b.min;
			var bmax = b.max;
			return amin.x <= bmax.x + Touch && bmin.x <= amax.x + Touch
				&& amin.y <= bmax.y + Touch && bmin.y <= amax.y + Touch
				&& amin.z <= bmax.z + Touch && bmin.z <= amax.z + Touch;
		}

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			bodies.RemoveAll(b => b == null);
			foreach (var body in bodies.ToArray())
			{
				if (body != null && body.IsLive)
				{
					body.Step(dt);
				}
			}

			var live = LiveColliders();
			var boxes = new Bounds[live.Count];
			var owners = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				boxes[i] = live[i].bounds;
				owners[i] = BodyOf(live[i]);
			}

			var now = new Dictionary<long, Pair>();
			var entered = new List<Pair>();
			var solid = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = owners[i], rb = owners[j];
					if (a.gameObject == b.gameObject || (ra != null && ra == rb))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool counts = trigger
						? ra != null || rb != null
						: (ra != null && ra.IsDynamic) || (rb != null && rb.IsDynamic);
					if (!counts || !Overlap(boxes[i], boxes[j]))
					{
						continue;
					}
					if (a.PhysicsId > b.PhysicsId)
					{
						var swap = a;
						a = b;
						b = swap;
					}
					long key = ((long)a.PhysicsId << 32) | (uint)b.PhysicsId;
					Pair pair;
					if (!touching.TryGetValue(key, out pair))
					{
						pair = new Pair { a = a, b = b, trigger = trigger };
						entered.Add(pair);
					}
					now[key] = pair;
					if (!trigger)
					{
						solid.Add(pair);
					}
				}
			}

			var exited = new List<Pair>();
			foreach (var entry in touching)
			{
				if (!now.ContainsKey(entry.Key) && entry.Value.a.IsLive && entry.Value.b.IsLive)
				{
					exited.Add(entry.Value);
				}
			}
			touching = now;

			var enterCollisions = new Dictionary<Pair, Collision[]>();
			foreach (var pair in entered)
			{
				if (!pair.trigger)
				{
					enterCollisions[pair] = MakeCollisions(pair);
				}
			}
			foreach (var pair in solid)
			{
				Resolve(pair);
			}

			foreach (var pair in entered)
			{
				if (pair.trigger)
				{
					Send(pair.a, "OnTriggerEnter", pair.b);
					Send(pair.b, "OnTriggerEnter", pair.a);
				}
				else
				{
					var collisions = enterCollisions[pair];
					Send(pair.a, "OnCollisionEnter", collisions[0]);
					Send(pair.b, "OnCollisionEnter", collisions[1]);
				}
			}
			// Only Enter and Exit messages are sent. Unity also sends OnTriggerStay and
			// OnCollisionStay on every step while a pair keeps touching.
			foreach (var pair in exited)
			{
				if (pair.trigger)
				{
					Send(pair.a, "OnTriggerExit", pair.b);
					Send(pair.b, "OnTriggerExit", pair.a);
				}
				else
				{
					var collisions = MakeCollisions(pair);
					Send(pair.a, "OnCollisionExit", collisions[0]);
					Send(pair.b, "OnCollisionExit", collisions[1]);
				}
			}
		}

		/// <summary>The axis of least overlap, the depth along it and the normal pointing from b toward a.</summary>
		static float Penetration(Bounds a, Bounds b, out Vector3 normal, out Vector3 point)
		{
			var lo = Vector3.Max(a.min, b.min);
			var hi = Vector3.Min(a.max, b.max);
			point = (lo + hi) * 0.5f;
			int axis = 0;
			float depth = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float d = hi[i] - lo[i];
				if (d < depth)
				{
					depth = d;
					axis = i;
				}
			}
			var n = Vector3.zero;
			n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
			normal = n;
			return depth;
		}

		static Collision[] MakeCollisions(Pair pair)
		{
			Vector3 normal, point;
			var ba = pair.a.bounds;
			var bb = pair.b.bounds;
			float depth = Penetration(ba, bb, out normal, out point);
			var ra = BodyOf(pair.a);
			var rb = BodyOf(pair.b);
			var va = ra != null ? ra.velocity : Vector3.zero;
			var vb = rb != null ? rb.velocity : Vector3.zero;
			// Each side gets a single contact at the centre of the two boxes' overlap, with the
			// normal of the least-overlap axis, not the surface contact points Unity reports.
			var forA = new Collision
			{
				otherCollider = pair.b,
				relative = va - vb,
				contactPoints = new[] { new ContactPoint { contactPoint = point, contactNormal = normal, self = pair.a, other = pair.b } },
			};
			var forB = new Collision
			{
				otherCollider = pair.a,
				relative = vb - va,
				contactPoints = new[] { new ContactPoint { contactPoint = point, contactNormal = -normal, self = pair.b, other = pair.a } },
			};
			return new[] { forA, forB };
		}

		/// <summary>Moves the dynamic side(s) of a solid pair apart along the axis of least overlap.</summary>
		static void Resolve(Pair pair)
		{
			if (!pair.a.IsLive || !pair.b.IsLive)
			{
				return;
			}
			Vector3 normal, point;
			float depth = Penetration(pair.a.bounds, pair.b.bounds, out normal, out point);
			if (depth <= 0f || float.IsInfinity(depth))
			{
				return;
			}
			var ra = BodyOf(pair.a);
			var rb = BodyOf(pair.b);
			bool moveA = ra != null && ra.IsDynamic;
			bool moveB = rb != null && rb.IsDynamic;
			if (moveA && moveB)
			{
				ra.Separate(normal * (depth * 0.5f), normal);
				rb.Separate(-normal * (depth * 0.5f), -normal);
			}
			else if (moveA)
			{
				ra.Separate(normal * depth, normal);
			}
			else if (moveB)
			{
				rb.Separate(-normal * depth, -normal);
			}
		}

		/// <summary>Sends a physics message to the collider's object and, if different, to its rigidbody's object (disabled scripts included, as in Unity).</summary>
		static void Send(Collider self, string message, object argument)
		{
			if (self == null)
			{
				return;
			}
			var target = self.gameObject;
			SendTo(target, message, argument);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != target)
			{
				SendTo(body.gameObject, message, argument);
			}
		}

		static void SendTo(GameObject target, string message, object argument)
		{
			if (target == null)
			{
				return;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var receiver in target.GetComponents<MonoBehaviour>())
			{
				if (receiver == null)
				{
					continue;
				}
				MethodInfo found = null;
				for (var type = receiver.GetType(); type != null && type != typeof(MonoBehaviour) && found == null; type = type.BaseType)
				{
					foreach (var method in type.GetMethods(flags))
					{
						if (method.Name != message)
						{
							continue;
						}
						var parameters = method.GetParameters();
						if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(argument)))
						{
							found = method;
							break;
						}
					}
				}
				if (found == null)
				{
					continue;
				}
				try
				{
					found.Invoke(receiver, found.GetParameters().Length == 0 ? new object[0] : new[] { argument });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}
}
