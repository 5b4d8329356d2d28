/*
 * An asset created from the editor menu that lists look-at body and head weights per animation.
 * LookAtIKParamSetter applies the first set whose animationName ends the playing clip's name.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu( fileName = "LookAtWeightParam", menuName = "BRIMELIN/LookAtWeightParam" )]
	public class LookAtWeightParam : ScriptableObject
	{
		
		[System.Serializable]
		public class LookAtWeightParamSet
		{
			public string animationName;
			public float bodyWeight = 0.5f;
			public float headWeight = 0.5f;
		}

		[SerializeField] LookAtWeightParamSet[] paramSets;

		public LookAtWeightParamSet[] ParamSets
		{
			get{ return paramSets; }
		}
	}

}
