// Stand-in for the Final IK asset (RootMotion, RootMotion.FinalIK): components and solvers keep their
// references and weights; no IK is solved.
using UnityEngine;

namespace RootMotion
{
	[System.Serializable]
	public class BipedReferences
	{
		public Transform root;
		public Transform pelvis;
		public Transform leftThigh;
		public Transform leftCalf;
		public Transform leftFoot;
		public Transform rightThigh;
		public Transform rightCalf;
		public Transform rightFoot;
		public Transform leftUpperArm;
		public Transform leftForearm;
		public Transform leftHand;
		public Transform rightUpperArm;
		public Transform rightForearm;
		public Transform rightHand;
		public Transform head;
		public Transform[] spine = new Transform[0];
		public Transform[] eyes = new Transform[0];
	}
}

namespace RootMotion.FinalIK
{
	[System.Serializable]
	public abstract class IKSolver
	{
		public float IKPositionWeight = 1f;
		public Vector3 IKPosition;
	}

	public abstract class IK : MonoBehaviour
	{
		public abstract IKSolver GetIKSolver();
	}

	[System.Serializable]
	public class IKSolverLookAt : IKSolver
	{
		[System.Serializable]
		public class LookAtBone
		{
			public Transform transform;

			public LookAtBone()
			{
			}

			public LookAtBone(Transform transform)
			{
				this.transform = transform;
			}
		}

		public Transform target;
		public LookAtBone[] spine = new LookAtBone[0];
		public LookAtBone head = new LookAtBone();
		public LookAtBone[] eyes = new LookAtBone[0];
		public float bodyWeight = 0.5f;
		public float headWeight = 0.5f;
		public float eyesWeight = 1f;
		public float clampWeight = 0.5f;
		public float clampWeightHead = 0.5f;
		public float clampWeightEyes = 0.5f;
		public int clampSmoothing = 2;
	}

	public class LookAtIK : IK
	{
		public IKSolverLookAt solver = new IKSolverLookAt();

		public override IKSolver GetIKSolver()
		{
			return solver;
		}
	}

	[System.Serializable]
	public class IKMappingLimb
	{
		public float weight = 1f;
	}

	[System.Serializable]
	public class IKSolverFullBodyBiped : IKSolver
	{
		public Transform rootNode;
		public IKMappingLimb leftArmMapping = new IKMappingLimb();
		public IKMappingLimb rightArmMapping = new IKMappingLimb();
		public IKMappingLimb leftLegMapping = new IKMappingLimb();
		public IKMappingLimb rightLegMapping = new IKMappingLimb();
		internal BipedReferences references;

		/// <summary>
		/// This stub only stores the references and, when given, the root node; Final IK's
		/// SetToReferences also sets up the solver's chains and limb mappings from those bones.
		/// </summary>
		public void SetToReferences(BipedReferences references, Transform rootNode = null)
		{
			this.references = references;
			if (rootNode != null)
			{
				this.rootNode = rootNode;
			}
		}
	}

	public class FullBodyBipedIK : IK
	{
		public BipedReferences references = new BipedReferences();
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

		public override IKSolver GetIKSolver()
		{
			return solver;
		}
	}

	[System.Serializable]
	public class Grounding
	{
		public Transform root;
		public Transform pelvis;
		public float maxStep = 0.5f;
		public float heightOffset;
	}

	public abstract class Grounder : MonoBehaviour
	{
		public float weight = 1f;
		public Grounding solver = new Grounding();
	}

	public class GrounderFBBIK : Grounder
	{
		public FullBodyBipedIK ik;
		public bool initiated;

		public void Initiate()
		{
			if (ik == null)
			{
				ik = GetComponent<FullBodyBipedIK>();
			}
			initiated = true;
		}
	}

	public class GrounderQuadruped : Grounder
	{
		public IK[] legs = new IK[0];
		public IK[] forelegs = new IK[0];

		// Nothing is solved here, so the pelvis and root are always where the animation put them.
		public void ResetPosition()
		{
		}

		public void ResetRootRotation()
		{
		}
	}
}
