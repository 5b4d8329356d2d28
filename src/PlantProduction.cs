/*
 * Production asset linking a quest task to the per-rank harvest counts used by PlantCondition.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/PlantProduction")]
	public class PlantProduction : ImportableObjectBase {
		[ImportableObjectReference(typeof(QuestTask))]
		public QuestTask task;
		public int[] counts;
	}
}
