/*
 * Holds one OccupiablePointCondition per occupiable navigation point (a point that belongs to at
 * least one NpcNavigationGroup). A condition is made the first time its point is asked for, and
 * the point is kept in each of its groups, so group searches (FindUnoccupiedObject) see it.
 * Start registers every point of the navigation scenes known to NpcNavigationPointRepository.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class OccupiablePointConditionRepository : SingletonMonoBehaviour<OccupiablePointConditionRepository>
	{
		private Dictionary<NpcNavigationPoint, OccupiablePointCondition> conditions = new Dictionary<NpcNavigationPoint, OccupiablePointCondition>();

		private void Start()
		{
			var navigation = SingletonMonoBehaviour<NpcNavigationPointRepository>.Instance;
			if (navigation == null)
			{
				return;
			}
			foreach (var scene in navigation.scenes)
			{
				if (scene == null) { continue; }
				foreach (var area in scene.areas)
				{
					if (area == null || area.navigatioPoints == null) { continue; }
					foreach (var point in area.navigatioPoints)
					{
						this.Find(point);
					}
				}
			}
		}

		/// <summary>
		/// The condition of an occupiable point; null for null or a point in no group.
		/// </summary>
		public OccupiablePointCondition Find(NpcNavigationPoint point)
		{
			if (point == null)
			{
				return null;
			}
			OccupiablePointCondition condition;
			if (!this.conditions.TryGetValue(point, out condition))
			{
				if (!point.IsOccupiablePoint)
				{
					return null;
				}
				condition = new OccupiablePointCondition(point);
				this.conditions.Add(point, condition);
			}

			// Groups empty themselves when their asset is reloaded, so membership is checked on
			// every lookup.
			foreach (var group in point.groups)
			{
				if (group != null && !group.GetList().Contains(point))
				{
					group.Add(point);
				}
			}
			return condition;
		}

		public bool Occupied(NpcNavigationPoint point)
		{
			var condition = this.Find(point);
			return condition != null && condition.Occupied;
		}
	}
}
