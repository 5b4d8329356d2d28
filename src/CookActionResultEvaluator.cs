/*
 * Turns hit counts into a score out of pointMax, where Excellent counts fully and Nice counts
 * half. Ten notes with 6 Excellent and 2 Nice give 10 × 7 = 70.
 */
using UnityEngine;
namespace BRIMELIN
{
	public class CookActionResultEvaluator : MonoBehaviour
	{
		#region SerializeField

		[SerializeField]
		private float pointMax = 100f;
		[SerializeField]
		private float excellentRate = 1f;
		[SerializeField]
		private float niceRate = 0.5f;

		#endregion

		#region Public methods

		/// <summary>
		/// 評価を算出する。
		/// </summary>
		/// <param name="noteCount">演奏終了したノーツの数。</param>
		/// <param name="excellent">Excellentの数。</param>
		/// <param name="nice">Niceの数。</param>
		/// <returns>評価点。</returns>
		public float Evaluate( int noteCount, int excellent, int nice )
		{
			// With zero notes, the float division gives infinity, and multiplying it by zero hits
			// gives NaN.
			float higherPointRate = pointMax / noteCount;
			return higherPointRate * ( excellent * excellentRate + nice * niceRate );
		}

		#endregion
	}
}
