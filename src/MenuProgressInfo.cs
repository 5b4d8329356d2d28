/*
 * Data asset holding three quest tasks behind read-only properties; nothing in the class assigns
 * them, so they come only from serialization.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/MenuProgressInfo/ProgressData")]
	public class MenuProgressInfo : ScriptableObject
	{
		[ImportableObjectReference]
		[SerializeField]
		private QuestTask encountQuest;

		[ImportableObjectReference]
		[SerializeField]
		private QuestTask nameUnraveledQuest;

		[ImportableObjectReference]
		[SerializeField]
		private QuestTask farewellQuest;

		public QuestTask EncountQuest => encountQuest;

		public QuestTask NameUnraveledQuest => nameUnraveledQuest;

		public QuestTask FarewellQuest => farewellQuest;
	}
}
