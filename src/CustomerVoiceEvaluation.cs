using System;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Grade of the customers' voice in the daily result, best first.
	/// </summary>
	public enum CustomerVoiceID
	{
		A,
		B,
		C,
		D,
		E,
	}

	/// <summary>
	/// One grade of CustomerVoiceEvaluationList: it applies from satisfactionRate up, with the icon
	/// and voice shown for it.
	/// </summary>
	[Serializable]
	public class CustomerVoiceEvaluation
	{
		public CustomerVoiceID id;
		public float satisfactionRate;
		public Sprite emotionIcon;
		public GameObject voicePrefab;
	}
}
