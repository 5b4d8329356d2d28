using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Spots the wandering dragon likes to visit: the child transforms of this object.
	/// </summary>
	public class DragonInterestPointManager : MonoBehaviour
	{
		/// <summary>
		/// The point nearest to a position within a distance, other than the one given; null if none.
		/// </summary>
		public Transform GetNearestPoint(Vector3 position, float maxDistance, Transform exclude)
		{
			Transform nearest = null;
			float nearestDistance = maxDistance;
			foreach (Transform point in this.transform)
			{
				if (point == exclude || !point.gameObject.activeInHierarchy)
				{
					continue;
				}
				float distance = Vector3.Distance(position, point.position);
				if (distance <= nearestDistance)
				{
					nearest = point;
					nearestDistance = distance;
				}
			}
			return nearest;
		}
	}
}
