/*
 * Data asset for one staff condition. It holds ranges on trouble count and evaluation score, which
 * the tooltips mark as inclusive, plus the emotion sprite, text ID, sound name and loop time used
 * for it.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/StaffConditionData")]
	public class MenuStaffConditionData : ScriptableObject
	{
		public MenuStaffWorksStatus.StaffWorkCondition condition;

		[Tooltip("トラブル状態の人数(以上)")]
		public int troubleCountLower;

		[Tooltip("トラブル状態の人数(以下)")]
		public int troubleCountUpper;

		[Tooltip("スコア以上")]
		public int evaluationScoreLower;

		[Tooltip("スコア以下")]
		public int evaluationScoreUpper;

		public Sprite emotion;

		public string textID;

		public string fileNameSE;

		public float loopTime;
	}
}
