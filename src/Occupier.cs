/*
 * Marks an NPC as able to hold one occupiable navigation point (a seat, a standing spot). The
 * point it holds is kept here and in OccupiablePointConditionRepository; OccupyService changes
 * both together. A destroyed occupier gives its point back.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class Occupier : MonoBehaviour
	{
		/// <summary>
		/// The point held now, or null.
		/// </summary>
		public NpcNavigationPoint occupiablePoint { get; set; }

		public bool Occupied
		{
			get { return this.occupiablePoint != null; }
		}

		public void OnOccupy(NpcNavigationPoint point)
		{
			this.occupiablePoint = point;
		}

		public void OnUnoccupy()
		{
			this.occupiablePoint = null;
		}

		private void OnDestroy()
		{
			if (this.Occupied && !OccupiablePointConditionRepository.IsNullInstance)
			{
				OccupyService.Unoccupy(this);
			}
		}
	}
}
