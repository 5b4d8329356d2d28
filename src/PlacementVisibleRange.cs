using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Distance bands, measured from a center (the camera by default), within which map action
	/// points are made (FieldActionPointGenerator feeds them to a CullingGroup). Band 0 is the near
	/// band, where points exist even when out of view.
	/// </summary>
	public class PlacementVisibleRange : MonoBehaviour
	{
		public const int DistanceInsideNear = 0;

		[SerializeField]
		private Transform centerTransform = null;

		[SerializeField]
		private float[] distances = new float[] { 10.0f, 60.0f };

		public Transform CenterTransform
		{
			get { return (this.centerTransform != null) ? this.centerTransform : this.transform; }
		}

		public float[] Distances
		{
			get { return this.distances; }
		}
	}
}
