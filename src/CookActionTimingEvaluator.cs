/*
 * Rates a press by its gap, the note's x distance from the hit line that CookActionManager
 * measures. With the defaults, a gap up to 60 is Excellent, up to 100 is Nice, and anything beyond
 * is Miss. pressValidRange also offsets the note judge point in CookActionManager.
 */
using UnityEngine;
namespace BRIMELIN
{
	public class CookActionTimingEvaluator : MonoBehaviour
	{
		#region Structs
		public enum Type
		{
			Excellent,
			Nice,
			Miss,
		}
		#endregion

		#region SerializeField
		
		/// <summary>
		/// Both bounds are inclusive, so a gap of exactly 100 still succeeds and exactly 60 is
		/// Excellent.
		/// </summary>
		[SerializeField]
		private float pressValidRange = 100f;
		[SerializeField]
		private float excellentRange = 60f;
		
		#endregion

		#region Public methods
		
		public float PressValidRange {
			get {
				return this.pressValidRange;
			}
		}

		/// <summary>
		/// 押した時のラグが判定内に入っているか判定する。
		/// </summary>
		/// <returns>判定内に入っていたら true。それ以外は false。</returns>
		/// <param name="gap">押した時のラグ。</param>
		public bool IsSuccess( float gap )
		{
			return gap <= pressValidRange;
		}
		
		/// <summary>
		/// ラグから結果を返す。
		/// </summary>
		/// <returns>判定結果。</returns>
		/// <param name="gap">押した時のラグ。</param>
		public Type GetEvaluation( float gap )
		{
			// excellentRange should not exceed pressValidRange, or Nice can never be returned.
			if( gap <= excellentRange )
			{
				return Type.Excellent;
			}
			else if( gap <= pressValidRange )
			{
				return Type.Nice;
			}
			return Type.Miss;
		}

		#endregion
	}
}
