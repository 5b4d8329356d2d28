// Stand-in for the Unity engine (UnityEngine.AI: NavMeshAgent, NavMesh, NavMeshHit, NavMeshPath, NavMeshObstacle, OffMeshLinkData): every point is on the mesh and every path is a straight line.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2,
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	public struct OffMeshLinkData
	{
		public bool valid { get; internal set; }
		public Vector3 startPos { get; internal set; }
		public Vector3 endPos { get; internal set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] cornerPoints = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])this.cornerPoints.Clone(); } }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		static readonly Dictionary<string, int> areas = new Dictionary<string, int>
		{
			{ "Walkable", 0 },
			{ "Not Walkable", 1 },
			{ "Jump", 2 },
		};

		/// <summary>Every point is on the mesh: the hit is the point itself.</summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, hit = true };
			return true;
		}

		public static int GetAreaFromName(string areaName)
		{
			int area;
			return areaName != null && areas.TryGetValue(areaName, out area) ? area : -1;
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
	}

	/// <summary>
	/// Moves its transform in a straight line toward the destination at speed each frame, stopping
	/// at stoppingDistance, and keeps it at the height of the surface it was placed (enabled) or warped
	/// on, as a baked flat mesh holds the body (and its rigidbody's fall) against gravity. The path is
	/// ready (pathPending false) at the agent's next frame.
	/// </summary>
	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 target;
		bool pending;
		bool pathReady;
		Vector3 currentVelocity;
		float surfaceHeight;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }

		public bool isOnNavMesh { get { return true; } }
		public bool isOnOffMeshLink { get { return false; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return default(OffMeshLinkData); } }
		public bool pathPending { get { return this.pending; } }
		public bool hasPath { get { return this.pathReady; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

		public Vector3 destination
		{
			get { return this.pending || this.pathReady ? this.target : this.transform.position; }
			set { this.SetDestination(value); }
		}

		/// <summary>Straight-line distance to the destination; 0 without a path, infinity while the path is pending.</summary>
		public float remainingDistance
		{
			get
			{
				if (this.pending)
				{
					return float.PositiveInfinity;
				}
				return this.pathReady ? Vector3.Distance(this.transform.position, this.target) : 0f;
			}
		}

		public Vector3 velocity
		{
			get { return this.currentVelocity; }
			set { this.currentVelocity = value; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!this.pathReady || this.isStopped)
				{
					return Vector3.zero;
				}
				var offset = this.target - this.transform.position;
				return offset.magnitude > this.stoppingDistance ? offset.normalized * this.speed : Vector3.zero;
			}
		}

		public NavMeshPath path
		{
			get
			{
				var result = new NavMeshPath();
				if (this.pathReady)
				{
					result.cornerPoints = new[] { this.transform.position, this.target };
				}
				return result;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			if (!this.isActiveAndEnabled)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			this.target = target;
			this.pending = true;
			return true;
		}

		public bool Warp(Vector3 newPosition)
		{
			this.transform.position = newPosition;
			this.surfaceHeight = newPosition.y;
			this.ResetPath();
			this.currentVelocity = Vector3.zero;
			return true;
		}

		public void ResetPath()
		{
			this.pending = false;
			this.pathReady = false;
		}

		public void Stop()
		{
			this.isStopped = true;
		}

		public void Resume()
		{
			this.isStopped = false;
		}

		public void CompleteOffMeshLink()
		{
		}

		void OnEnable()
		{
			this.surfaceHeight = this.transform.position.y;
		}

		void OnDisable()
		{
			this.ResetPath();
			this.currentVelocity = Vector3.zero;
		}

		void Update()
		{
			float dt = Time.deltaTime;
			if (this.pending)
			{
				this.pending = false;
				this.pathReady = true;
			}
			if (dt <= 0f)
			{
				return;
			}
			var position = this.transform.position;
			Vector3 move;
			if (this.pathReady && !this.isStopped)
			{
				var offset = this.target - position;
				float distance = offset.magnitude;
				float step = Mathf.Min(this.speed * dt, Mathf.Max(0f, distance - this.stoppingDistance));
				move = distance > 0f ? offset / distance * step : Vector3.zero;
				this.currentVelocity = move / dt;
			}
			else
			{
				// Without a path a velocity set from outside carries the agent and dies away with acceleration.
				move = this.currentVelocity * dt;
				float slower = Mathf.Max(0f, this.currentVelocity.magnitude - this.acceleration * dt);
				this.currentVelocity = this.currentVelocity.normalized * slower;
			}
			if (!this.updatePosition)
			{
				return;
			}
			// The surface holds the body: a rigidbody keeps no velocity into it.
			var body = this.GetComponent<Rigidbody>();
			if (body != null && body.velocity.y < 0f)
			{
				body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
			}
			var placed = position + move;
			placed.y = this.surfaceHeight;
			if (placed == position)
			{
				return;
			}
			this.transform.position = placed;
			var flat = new Vector3(move.x, 0f, move.z);
			if (this.updateRotation && flat.sqrMagnitude > 1e-8f)
			{
				var facing = Quaternion.LookRotation(flat);
				this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, facing, this.angularSpeed * dt);
			}
		}
	}
}
