/*
 * On start, reads the fished foodstuff's rank and added-value bonus from FishActionParam and
 * passes both, with true, to the rank setter.
 */
using UnityEngine;

namespace BRIMELIN
{
	///<summary> 釣りの結果画面 </summary>
	public class FishActionDialogResult : MonoBehaviour
	{
		[SerializeField] private MenuFoodRankSetter rankSetter;

		///<summary> 開始時の処理 </summary>
		private void Start()
		{
			int rank = SingletonMonoBehaviour<FishActionParam>.Instance.fishFoodStuff.Foodstuff.rank;
			int bonus = SingletonMonoBehaviour<FishActionParam>.Instance.fishFoodStuff.AddedValue.addedValue;

			rankSetter.SetFoodRank(rank, bonus, true);
		} 
	}
}
