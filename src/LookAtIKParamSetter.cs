/*
 * Points a LookAtIK solver at head and spine bones found by name at Start. It then changes the
 * solver's body and head weights for each animation clip from a LookAtWeightParam asset. Start
 * caches the solver's original body weight, head weight and head clamp, and the public methods
 * read back those cached values.
 */
using UnityEngine;

namespace BRIMELIN
{

	public class LookAtIKParamSetter : MonoBehaviour
	{
		[SerializeField] LookAtWeightParam lookAtWeightParam;
		RootMotion.FinalIK.LookAtIK lookAtIK;

		float bodyWeight;
		float headWeight;
		float originClampWeightHead;
		[SerializeField] string headName = "Head";
		[SerializeField] string[] spinesName = { "Spine", "Spine1"};
		bool isPlayableOnly = true;
		readonly float clampWeightHead = 1.0f;

		void Start()
		{
			lookAtIK = GetComponent<RootMotion.FinalIK.LookAtIK>() as RootMotion.FinalIK.LookAtIK;
			lookAtIK.solver.head = new RootMotion.FinalIK.IKSolverLookAt.LookAtBone(Utility.FindDeepChild(transform, headName));

			int spineNum = spinesName.Length;

			lookAtIK.solver.spine = new RootMotion.FinalIK.IKSolverLookAt.LookAtBone[spineNum];

			// One LookAtBone is built for each configured name, in array order, so the first name
			// becomes spine[0].
			for( int i = 0; i < spineNum; ++i )
			{
				lookAtIK.solver.spine[i] = new RootMotion.FinalIK.IKSolverLookAt.LookAtBone(Utility.FindDeepChild(transform, spinesName[i]));
			}

			bodyWeight = lookAtIK.solver.bodyWeight;
			headWeight = lookAtIK.solver.headWeight;
			// With no target the component is switched off; the weights above are cached either
			// way.
			if(lookAtIK.solver.target == null) lookAtIK.enabled = false;
			originClampWeightHead = lookAtIK.solver.clampWeightHead;
		}

		public void ResetBodyAndHeadWeight()
		{
			lookAtIK.solver.bodyWeight = bodyWeight;
			lookAtIK.solver.headWeight = headWeight;
		}

		public void LookAtIKWeightByAnimation(string clipName)
		{
			if( lookAtIK == null ) return;
			if( lookAtWeightParam == null ) return;
			if( ConversationSequencer.CheckInstance == null ) return;

			// The original head clamp is restored first, so an early return during a story
			// conversation or event scene leaves it at that value rather than at 1.
			lookAtIK.solver.clampWeightHead = originClampWeightHead;

			if( isPlayableOnly )
			{
				if( ConversationSequencer.IsStoryConversation ||
					SceneSequencer.Instance.IsEventScene )
				{
					return;
				}
			}

			lookAtIK.solver.clampWeightHead = clampWeightHead;

			foreach(var paramSet in lookAtWeightParam.ParamSets)
			{
				// The first suffix match wins: a clip named "Mob_Idle" takes the weights of a set
				// whose animationName is "Idle". If no set matches, the cached weights come back.
				if( clipName.EndsWith(paramSet.animationName) )
				{
					lookAtIK.solver.bodyWeight = paramSet.bodyWeight;
					lookAtIK.solver.headWeight = paramSet.headWeight;
					return;
				}
			}

			ResetBodyAndHeadWeight();
		}
	}

}
