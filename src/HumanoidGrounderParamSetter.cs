/*
 * Fills in this character's FullBodyBipedIK references, then sets up its solver and starts the
 * GrounderFBBIK component on the same GameObject. Each bone is looked up under this transform by a
 * configured name. The order is fixed: all references are assigned first, then the solver is set
 * to them and given its weight, and the grounder is initiated last, once the solver already has
 * its bones. Start runs this once; ParamSet is public, so it can be run again.
 */
using UnityEngine;

namespace BRIMELIN
{

	public class HumanoidGrounderParamSetter : MonoBehaviour
	{

		/// <summary>
		/// Each name is passed to Utility.FindDeepChild with this transform as the search start;
		/// pelvisName and rootNodeName default to the same bone name.
		/// </summary>
		[SerializeField]string pelvisName = "Hip";
		[SerializeField]string leftThighName = "UpperLeg_L";
		[SerializeField]string leftCalfName = "LowerLeg_L";
		[SerializeField]string leftFootName = "Foot_L";
		[SerializeField]string rightThighName = "UpperLeg_R";
		[SerializeField]string rightCalfName = "LowerLeg_R";
		[SerializeField]string rightFootName = "Foot_R";
		[SerializeField]string leftUpperArmName = "UpperArm_L";
		[SerializeField]string leftForearmName = "ForeArm_L";
		[SerializeField]string leftHandName = "Hand_L";
		[SerializeField]string rightUpperArmName = "UpperArm_R";
		[SerializeField]string rightForearmName = "ForeArm_R";
		[SerializeField]string rightHandName = "Hand_R";
		[SerializeField]string headName = "Head";
		[SerializeField]string spine1Name = "Spine";
		[SerializeField]string spine2Name = "Spine1";
		[SerializeField]string rootNodeName = "Hip";
		/// <summary>
		/// Written to the solver's IKPositionWeight, a 0 to 1 blend, so the default 0.8 applies the
		/// IK at 80 percent.
		/// </summary>
		[SerializeField]float ikWeight = 0.8f;

		void Start()
		{
			ParamSet();
		}

		public void ParamSet()
		{
			var fbbik = GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();

			// The root reference is this object itself, not a looked-up bone.
			fbbik.references.root = transform;
			fbbik.references.pelvis = Utility.FindDeepChild(this.transform, pelvisName);
			fbbik.references.leftThigh = Utility.FindDeepChild(this.transform, leftThighName);
			fbbik.references.leftCalf = Utility.FindDeepChild(this.transform, leftCalfName);
			fbbik.references.leftFoot = Utility.FindDeepChild(this.transform, leftFootName);

			fbbik.references.rightThigh = Utility.FindDeepChild(this.transform, rightThighName);
			fbbik.references.rightCalf = Utility.FindDeepChild(this.transform, rightCalfName);
			fbbik.references.rightFoot = Utility.FindDeepChild(this.transform, rightFootName);


			fbbik.references.leftUpperArm = Utility.FindDeepChild(this.transform, leftUpperArmName);
			fbbik.references.leftForearm = Utility.FindDeepChild(this.transform, leftForearmName);
			fbbik.references.leftHand = Utility.FindDeepChild(this.transform, leftHandName);

			fbbik.references.rightUpperArm = Utility.FindDeepChild(this.transform, rightUpperArmName);
			fbbik.references.rightForearm = Utility.FindDeepChild(this.transform, rightForearmName);
			fbbik.references.rightHand = Utility.FindDeepChild(this.transform, rightHandName);

			fbbik.references.head = Utility.FindDeepChild(this.transform, headName);

			// A new two-element array replaces any spine bones set in the inspector, so the spine
			// is always exactly these two bones.
			fbbik.references.spine = new Transform[2];
			fbbik.references.spine[0] = Utility.FindDeepChild(this.transform, spine1Name);
			fbbik.references.spine[1] = Utility.FindDeepChild(this.transform, spine2Name);

			fbbik.solver.rootNode = Utility.FindDeepChild(this.transform, rootNodeName);
			// Runs only after every reference above is assigned, because it reads them together
			// with the root node.
			fbbik.solver.SetToReferences(fbbik.references, fbbik.solver.rootNode);
			fbbik.solver.IKPositionWeight = ikWeight;
			// Comes last so the grounder starts from a solver that already has its bones and
			// weight.
			GetComponent<RootMotion.FinalIK.GrounderFBBIK>().Initiate();
		}
	}
}
