/*
 * A set of occupiers kept under one object (for example the staff of the cafe). Behaviour trees
 * ask it for a member that holds no point.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class OccupierGroup : MonoBehaviour
	{
		/// <summary>
		/// The first occupier under this object that holds no point, or null.
		/// </summary>
		public Occupier FindVacantOccupier()
		{
			foreach (var occupier in this.GetComponentsInChildren<Occupier>())
			{
				if (!occupier.Occupied)
				{
					return occupier;
				}
			}
			return null;
		}
	}
}
