// Stand-in for the Unity engine (UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, PhysicMaterial): shapes whose world bounds come from the transform.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}

		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
	}

	/// <summary>A shape on a GameObject; queries and contacts use its axis-aligned world bounds.</summary>
	public class Collider : Component
	{
		PhysicMaterial shared;
		PhysicMaterial own;

		public Collider()
		{
			PhysicsWorld.Register(this);
		}

		[System.NonSerialized]
		internal int PhysicsId;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public PhysicMaterial sharedMaterial
		{
			get { return this.shared; }
			set
			{
				this.shared = value;
				this.own = null;
			}
		}

		/// <summary>This collider's own material (a copy of the shared one, made on first use).</summary>
		public PhysicMaterial material
		{
			get
			{
				if (this.own == null)
				{
					this.own = new PhysicMaterial(this.shared != null ? this.shared.name + " (Instance)" : "Default (Instance)");
					if (this.shared != null)
					{
						this.own.dynamicFriction = this.shared.dynamicFriction;
						this.own.staticFriction = this.shared.staticFriction;
						this.own.bounciness = this.shared.bounciness;
					}
				}
				return this.own;
			}
			set
			{
				this.own = value;
			}
		}

		public Rigidbody attachedRigidbody
		{
			get { return this.GetComponentInParent<Rigidbody>(); }
		}

		/// <summary>The axis-aligned box around the shape in world space.</summary>
		public Bounds bounds
		{
			// Always computed from the transform, even for a disabled collider or an inactive
			// object, whereas Unity gives an empty box in those cases.
			get { return this.WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(this.transform.position, Vector3.zero);
		}

		internal bool IsLive
		{
			get { return this != null && this.enabled && PhysicsWorld.InWorld(this.gameObject); }
		}

		/// <summary>World bounds of a local box given by centre and size.</summary>
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			var t = this.transform;
			var half = size * 0.5f;
			var result = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3(
					(i & 1) != 0 ? half.x : -half.x,
					(i & 2) != 0 ? half.y : -half.y,
					(i & 4) != 0 ? half.z : -half.z);
				result.Encapsulate(t.TransformPoint(center + corner));
			}
			return result;
		}

		internal float ScaledRadius(float radius)
		{
			var s = this.transform.lossyScale;
			return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return this.BoxBounds(this.center, this.size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds()
		{
			float r = this.ScaledRadius(this.radius);
			return new Bounds(this.transform.TransformPoint(this.center), new Vector3(r, r, r) * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds WorldBounds()
		{
			var axis = this.direction == 0 ? Vector3.right : this.direction == 2 ? Vector3.forward : Vector3.up;
			var half = axis * Mathf.Max(this.height * 0.5f - this.radius, 0f);
			float r = this.ScaledRadius(this.radius);
			var t = this.transform;
			var a = new Bounds(t.TransformPoint(this.center + half), new Vector3(r, r, r) * 2f);
			a.Encapsulate(new Bounds(t.TransformPoint(this.center - half), new Vector3(r, r, r) * 2f));
			return a;
		}
	}
}
