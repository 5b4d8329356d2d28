/*
 * Ratio table asset with a helper for a weighted random pick and an editor-only dump. Ratios are
 * in tenths of a percent, with 1000 as the full range.
 */
using System;
using System.Text;
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/FoodstuffSpawnRatio")]
	public class FoodstuffSpawnRatio : ImportableObjectBase {
		public int[] ratios;
		public static readonly int AdjustDigit = 10;
		public static int RandomIndex(int[] ratios)
		{
			int ret = 0;
			int ratioAcc = 0;
			// Draws 0 to 999 and returns the first index whose running total exceeds the draw:
			// ratios {300, 500, 200} with a draw of 650 give index 1. A draw past the total, or an
			// empty array, gives 0.
			int randam = UnityEngine.Random.Range(0, 100 * FoodstuffSpawnRatio.AdjustDigit);
			for (int i = 0; i < ratios.Length; i++)
			{
				ratioAcc += ratios[i];
				if (randam < ratioAcc)
				{
					ret = i;
					break;
				}
			}
			return ret;
		}
		/// <summary>
		/// Calls are compiled out outside the editor. Each value prints divided by 10, so 300 shows
		/// as 030.0.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void DumpRatios(ref StringBuilder builder, string title, int[] ratios)
		{
			builder.Length = 0;
			builder.Append(title);
			int sum = 0;
			int[] array = ratios;
			for (int i = 0; i < ratios.Length; i++)
			{
				int val = array[i];
				sum += val;
				builder.AppendFormat("| {0:000.0} ", (float)val / FoodstuffSpawnRatio.AdjustDigit);
			}
			builder.AppendFormat("| {0:000.0} |", (float)sum / FoodstuffSpawnRatio.AdjustDigit);
			Debug.Log(builder.ToString());
		}
	}
}
