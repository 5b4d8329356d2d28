// Stand-in for the Unity engine (UnityEngine.StateMachineBehaviour, AnimatorStateInfo, AnimatorClipInfo): state callbacks and state snapshots of the Animator.
namespace UnityEngine
{
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}

		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}
	}

	/// <summary>
	/// Holds only these five values; Unity's AnimatorStateInfo also has tagHash, loop,
	/// speedMultiplier and IsTag, which this stub lacks.
	/// </summary>
	public struct AnimatorStateInfo
	{
		int fullPath;
		int shortName;
		float normalized;
		float stateLength;
		float stateSpeed;

		internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, float speed)
		{
			this.fullPath = fullPathHash;
			this.shortName = shortNameHash;
			this.normalized = normalizedTime;
			this.stateLength = length;
			this.stateSpeed = speed;
		}

		public int fullPathHash { get { return this.fullPath; } }
		public int shortNameHash { get { return this.shortName; } }
		public float normalizedTime { get { return this.normalized; } }
		public float length { get { return this.stateLength; } }
		public float speed { get { return this.stateSpeed; } }

		/// <summary>True when name is the state's short name or full path ("Layer.State").</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash != 0 && (hash == this.fullPath || hash == this.shortName);
		}
	}

	public struct AnimatorClipInfo
	{
		AnimationClip playing;
		float clipWeight;

		internal AnimatorClipInfo(AnimationClip clip, float weight)
		{
			this.playing = clip;
			this.clipWeight = weight;
		}

		public AnimationClip clip { get { return this.playing; } }
		public float weight { get { return this.clipWeight; } }
	}
}
