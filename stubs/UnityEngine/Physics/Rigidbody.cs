// Stand-in for the Unity engine (UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints, Collision, ContactPoint): a point body integrated at each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2,
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126,
	}

	/// <summary>
	/// Integrated at each fixed step when not kinematic: gravity (useGravity), the forces added since
	/// the last step, drag, then the position; the frozen axes keep no velocity. MovePosition and
	/// MoveRotation take effect at the next step.
	/// </summary>
	public class Rigidbody : Component
	{
		Vector3 pendingForce;
		Vector3 pendingAcceleration;
		Vector3 pendingImpulse;
		Vector3 pendingVelocityChange;
		bool hasMovePosition;
		Vector3 movePosition;
		bool hasMoveRotation;
		Quaternion moveRotation;
		Vector3 linearVelocity;

		public Rigidbody()
		{
			PhysicsWorld.Register(this);
		}

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 velocity
		{
			get { return this.linearVelocity; }
			set { this.linearVelocity = this.Constrain(value); }
		}

		public Quaternion rotation
		{
			get { return this.transform.rotation; }
			set { this.transform.rotation = value; }
		}

		public void AddForce(Vector3 force)
		{
			this.AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: this.pendingForce += force; break;
				case ForceMode.Acceleration: this.pendingAcceleration += force; break;
				case ForceMode.Impulse: this.pendingImpulse += force; break;
				case ForceMode.VelocityChange: this.pendingVelocityChange += force; break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			this.hasMovePosition = true;
			this.movePosition = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			this.hasMoveRotation = true;
			this.moveRotation = rot;
		}

		Vector3 Constrain(Vector3 v)
		{
			var c = this.constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}

		internal bool IsLive
		{
			get { return this != null && PhysicsWorld.InWorld(this.gameObject); }
		}

		internal bool IsDynamic
		{
			get { return !this.isKinematic; }
		}

		/// <summary>One fixed step of dt seconds.</summary>
		internal void Step(float dt)
		{
			if (this.hasMovePosition)
			{
				this.hasMovePosition = false;
				this.transform.position = this.movePosition;
			}
			if (this.hasMoveRotation)
			{
				this.hasMoveRotation = false;
				this.transform.rotation = this.moveRotation;
			}
			if (this.isKinematic)
			{
				this.ClearForces();
				return;
			}
			// Only linear motion is integrated here: the body has no angular velocity, so its
			// rotation changes only through MoveRotation or the rotation property, whereas a Unity
			// body also turns under torque and collisions.
			float invMass = this.mass > 0f ? 1f / this.mass : 0f;
			var v = this.linearVelocity;
			if (this.useGravity)
			{
				v += Physics.gravity * dt;
			}
			v += this.pendingForce * (invMass * dt) + this.pendingAcceleration * dt + this.pendingImpulse * invMass + this.pendingVelocityChange;
			this.ClearForces();
			if (this.drag > 0f)
			{
				v *= Mathf.Clamp01(1f - this.drag * dt);
			}
			v = this.Constrain(v);
			this.linearVelocity = v;
			if (v.sqrMagnitude > 0f)
			{
				this.transform.position += v * dt;
			}
		}

		void ClearForces()
		{
			this.pendingForce = Vector3.zero;
			this.pendingAcceleration = Vector3.zero;
			this.pendingImpulse = Vector3.zero;
			this.pendingVelocityChange = Vector3.zero;
		}

		/// <summary>Pushes the body out of a surface by offset and removes the velocity into it.</summary>
		internal void Separate(Vector3 offset, Vector3 normal)
		{
			this.transform.position += this.Constrain(offset);
			float into = Vector3.Dot(this.linearVelocity, normal);
			if (into < 0f)
			{
				this.linearVelocity -= normal * into;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 contactPoint;
		internal Vector3 contactNormal;
		internal Collider self;
		internal Collider other;

		public Vector3 point { get { return this.contactPoint; } }
		public Vector3 normal { get { return this.contactNormal; } }
		public Collider thisCollider { get { return this.self; } }
		public Collider otherCollider { get { return this.other; } }
	}

	/// <summary>What OnCollisionEnter/Exit receive: the other collider, its object and the contact.</summary>
	public class Collision
	{
		internal Collider otherCollider;
		internal Vector3 relative;
		internal ContactPoint[] contactPoints = new ContactPoint[0];

		public Collider collider { get { return this.otherCollider; } }
		public GameObject gameObject { get { return this.otherCollider != null ? this.otherCollider.gameObject : null; } }
		public Transform transform { get { return this.otherCollider != null ? this.otherCollider.transform : null; } }
		public Rigidbody rigidbody { get { return this.otherCollider != null ? this.otherCollider.attachedRigidbody : null; } }
		public Vector3 relativeVelocity { get { return this.relative; } }
		public ContactPoint[] contacts { get { return this.contactPoints; } }
	}
}
