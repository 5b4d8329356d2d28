using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Keeps its object only in debug builds; elsewhere the object is destroyed.
	/// </summary>
	public class DebugBuildChecker : ConditionChecker
	{
		protected override void CheckCondition()
		{
			if (!Debug.isDebugBuild)
			{
				Destroy(this.gameObject);
				this.IsDestroyed = true;
			}
		}
	}
}
