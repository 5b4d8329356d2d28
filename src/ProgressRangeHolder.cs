using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Progress spans set on a menu object (when it is shown, or when an action is locked);
	/// MainProgressCheckerMulti tests them against the main quest progress.
	/// </summary>
	public class ProgressRangeHolder : MonoBehaviour
	{
		public ProgressRange[] ranges;
	}
}
