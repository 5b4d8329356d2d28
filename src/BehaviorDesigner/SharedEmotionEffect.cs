/*
 * Serializable shared variable holding an EmotionEffect; the explicit cast wraps a value in a new
 * instance.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[System.Serializable]
	public class SharedEmotionEffect : SharedVariable<EmotionEffect>
	{
		//  Type conversion
		public static explicit operator SharedEmotionEffect(EmotionEffect value) { SharedEmotionEffect ret = new SharedEmotionEffect(); ret.mValue = value; return ret; }
	}
}
