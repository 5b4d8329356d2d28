/*
 * Drives a physics-based character. Each Move call checks the ground, pushes the Rigidbody along
 * the ground plane, handles jumping and extra fall gravity, feeds the Animator and turns the body
 * toward the move. Start must run SetupParam first, because it caches the Rigidbody and Animator
 * and sets the check distance Move relies on. GetInfo reports this state for debugging.
 */
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Animator))]
	public class CharacterMovement : MonoBehaviour
	{
		private static readonly string[] AnimatorStateNames = new string[] { "Grounded", "Air" };

		[SerializeField] protected float speed = 1f;
		[SerializeField] protected float turnSpeed = 4f;
		[SerializeField] protected float jumpPower = 4f;
		[SerializeField] protected float addGravityScale = 1f;
		[SerializeField] protected float maxGravityScale = 1f;
		[SerializeField] protected float defaultGroundCheckDistance = 0.3f;
		[SerializeField] protected float airGroundCheckDistance = 0.01f;
		[SerializeField] protected float currentSpeed;

		protected bool isGrounded = true;
		protected bool isEnableGroundedCheck = true;
		protected Vector3 storeMove = Vector3.zero;

		protected Rigidbody rigidBody;
		protected Vector3 groundNormal = Vector3.up;
		protected Animator animator;
		protected float groundCheckDistance;
		protected float forwardAnimValue;
		protected float currentGravityScale = 1f;

		public bool IsGrounded
		{
			get { return isGrounded; }
		}

		public bool IsEnableGroundedCheck
		{
			get { return isEnableGroundedCheck; }
			set { isEnableGroundedCheck = value; }
		}

		public Vector3 StoreMove
		{
			get { return storeMove; }
		}

		public float Speed
		{
			get { return speed; }
			set { speed = value; }
		}

		protected virtual void SetupParam()
		{
			rigidBody = GetComponent<Rigidbody>();
			// Physics cannot tip the body over, so turning comes only from Move setting
			// rigidBody.rotation.
			rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
			SetupAnimator();
			groundCheckDistance = defaultGroundCheckDistance;
		}

		private void Start()
		{
			SetupParam();
		}

		/// <summary>
		/// Vertical velocity is dropped, so jumping or falling adds nothing to currentSpeed.
		/// </summary>
		protected void UpdateCurrentSpeed()
		{
			var velocity = rigidBody.velocity;
			velocity.y = 0f;
			currentSpeed = velocity.magnitude;
		}

		public virtual string GetInfo()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("velocity: {0}, {1:f2}\n", rigidBody.velocity, rigidBody.velocity.magnitude);
			sb.AppendFormat("animator: {0}\n", GetStateName(animator));
			sb.AppendFormat("isGrounded: {0}\n", isGrounded);
			sb.AppendFormat("forwardAnimValue: {0:f2}\n", forwardAnimValue);
			sb.AppendFormat("storeMove: {0}\n", storeMove);
			return sb.ToString();
		}

		public virtual void Move(Vector3 move, bool isJump = false, bool isFall = false, float roll = 0f)
		{
			CheckGroundSphereCast();

			// Caps input length at 1, so a diagonal (1,0,1) pushes as hard as one axis, while
			// shorter inputs keep their length.
			if (move.magnitude > 1f)
			{
				move.Normalize();
			}

			// The push follows the slope found by the ground check. In the air the normal is up,
			// so only the vertical part is removed.
			move = Vector3.ProjectOnPlane(move, groundNormal);
			storeMove = move;

			// move
			rigidBody.AddForce(move * speed / Time.deltaTime);

			// jump
			if (isGrounded)
			{
				if (isJump)
				{
					rigidBody.AddForce(Vector3.up * jumpPower, ForceMode.Impulse);
					// Marks the character airborne at once and shortens the check distance, so the
					// cast at the start of the next Move is less likely to find the ground it just
					// left.
					isGrounded = false;
					groundCheckDistance = airGroundCheckDistance;
					currentGravityScale = 1f; // Reset gravity scale
				}
			}
			else
			{
				// Increase gravity over time until it reaches its maximum
				currentGravityScale += addGravityScale * Time.deltaTime;
				currentGravityScale = Mathf.Min(currentGravityScale, maxGravityScale); // Cap at max gravity scale

				// Physics already applies normal gravity, so only the excess is added. With
				// maxGravityScale 2 and addGravityScale 1, half a second of falling from scale 1
				// gives 1.5, which adds 0.5 times gravity.
				var extraGravityForce = (Physics.gravity * currentGravityScale) - Physics.gravity;
				rigidBody.AddForce(extraGravityForce);

				// While falling, the longer default distance comes back so that landing is
				// detected.
				groundCheckDistance = rigidBody.velocity.y < 0 ? defaultGroundCheckDistance : airGroundCheckDistance;
			}

			animator.SetBool("IsGrounded", isGrounded);

			// rotation
			forwardAnimValue = move.magnitude;
			animator.SetFloat("Forward", forwardAnimValue, 0.1f, Time.deltaTime);
			if (forwardAnimValue != 0f)
			{
				var faceDir = move;
				faceDir.y = 0;
				var targetRotation = Quaternion.LookRotation(faceDir);
				var angle = Quaternion.Angle(transform.rotation, targetRotation);
				if (angle != 0f)
				{
					// Turns a fraction turnSpeed * deltaTime of the remaining angle each call,
					// e.g. 4 * 0.02 = 0.08.
					rigidBody.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
				}
			}
		}

		public void SetupAnimator()
		{
			animator = GetComponent<Animator>();
			// The result includes the root's own Animator, which the inequality check skips.
			// Because of the break, only the first other Animator is merged.
			var animators = GetComponentsInChildren<Animator>();
			for (var i = 0; i < animators.Length; ++i)
			{
				if (animator != animators[i])
				{
					animator.avatar = animators[i].avatar;
					// Destroy is deferred to the end of the frame, so the component can still be
					// used for GetComponent just below.
					Destroy(animators[i]);
					var sceneAnimChanger = animators[i].GetComponent<EventSceneAnimationChanger>();
					if (sceneAnimChanger)
					{
						sceneAnimChanger.SetAnimator(animator);

						var overrideController = animator.runtimeAnimatorController as AnimatorOverrideController;
						if (overrideController)
						{
							sceneAnimChanger.SetAnimatorOverrideController(overrideController);
						}
					}
					break;
				}
			}
		}

		protected void CheckGround()
		{
			if (!isEnableGroundedCheck)
			{
				return;
			}

			// The origin is raised by half the distance and the ray covers the full distance, so
			// ground is found down to half the distance below the pivot, e.g. 0.15 with 0.3.
			var ray = new Ray(transform.position + Vector3.up * groundCheckDistance * 0.5f, Vector3.down);
			var groundLayer = 1 << LayerMask.NameToLayer("Ground");
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, groundCheckDistance, groundLayer))
			{
				groundNormal = hit.normal;
				isGrounded = true;
			}
			else
			{
				groundNormal = Vector3.up;
				isGrounded = false;
			}
		}

		protected void CheckGroundSphereCast()
		{
			if (!isEnableGroundedCheck)
			{
				return;
			}

			RaycastHit hit;
			var origin = transform.position + Vector3.up * groundCheckDistance * 0.5f;
			var dir = Vector3.down;
			// The sphere radius follows the world x scale, giving 0.1 at scale 1.
			var radius = transform.lossyScale.x * 0.1f;
			var groundLayer = 1 << LayerMask.NameToLayer("Ground");
			if (Physics.SphereCast(origin, radius, dir, out hit, groundCheckDistance, groundLayer))
			{
				groundNormal = hit.normal;
				isGrounded = true;
			}
			else
			{
				groundNormal = Vector3.up;
				isGrounded = false;
			}
		}

		private string GetStateName(Animator animator)
		{
			var ret = "Unknown";
			var currentInfo = animator.GetCurrentAnimatorStateInfo(0);
			foreach (var animatorStateName in AnimatorStateNames)
			{
				if (currentInfo.IsName(animatorStateName))
				{
					ret = animatorStateName;
					break;
				}
			}
			return ret;
		}
	}
}
