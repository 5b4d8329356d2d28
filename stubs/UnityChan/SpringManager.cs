// Stand-in for the UnityChan spring-bone sample (UnityChan.SpringManager): keeps its dynamic ratio; no spring
// bones are simulated, so resetting them has nothing to do.
using UnityEngine;

namespace UnityChan
{
	public class SpringManager : MonoBehaviour
	{
		public float dynamicRatio = 1f;

		public void ResetSpring()
		{
		}
	}
}
