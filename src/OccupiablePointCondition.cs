/*
 * Runtime state of one occupiable navigation point: who holds it.
 */
namespace BRIMELIN
{
	public class OccupiablePointCondition
	{
		public NpcNavigationPoint point;

		/// <summary>
		/// The occupier holding the point, or null.
		/// </summary>
		public Occupier occupier;

		public OccupiablePointCondition(NpcNavigationPoint point)
		{
			this.point = point;
		}

		public bool Occupied
		{
			get { return this.occupier != null; }
		}

		public void OnOccupy(Occupier occupier)
		{
			this.occupier = occupier;
		}

		public void OnUnoccupy()
		{
			this.occupier = null;
		}
	}
}
