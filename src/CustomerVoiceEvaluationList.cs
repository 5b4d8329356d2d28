/*
 * Returns the first evaluation whose satisfactionRate is at or below the given rate, so entries
 * are meant to run in descending rate order. If none qualifies it returns the last entry, or null
 * when the array is empty.
 */
using System.Linq;
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/CustomerVoiceEvaluationList")]
	public class CustomerVoiceEvaluationList : ScriptableObject
	{
		[SerializeField]
		private CustomerVoiceEvaluation[] evaluationsInfo;

		public CustomerVoiceEvaluation GetEvaluation(float rate)
		{
			for (int i = 0; i < evaluationsInfo.Length; i++)
			{
				if (evaluationsInfo[i].satisfactionRate <= rate)
				{
					return evaluationsInfo[i];
				}
			}
			return evaluationsInfo.LastOrDefault();
		}
	}
}
