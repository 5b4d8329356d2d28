/*
 * Looks up the animal condition for its spawn point when the base checker runs its check, then
 * reports whether food may spawn there.
 */
using UnityEngine;

namespace BRIMELIN
{
	// カフェ・フィールドに、動物の餌出現条件をチェック・適用するクラス
	public class AnimalConditionChecker : ConditionChecker
	{
		[SerializeField]
		private AnimalSpawnPoint spawnPoint = null;

		// 条件
		private AnimalCondition animalCondition = null;
		// スポーンポイント
		public AnimalSpawnPoint SpawnPoint { get { return this.spawnPoint; } }


		// 条件のチェックを実装
		protected override void CheckCondition()
		{
			var repository = SingletonMonoBehaviour<AnimalConditionRepository>.Instance;
			this.animalCondition = repository.GetCondition(this.spawnPoint);
		}

		public bool AvailableSpawnFoodstuff()
		{
			if (this.animalCondition == null)
			{
				return false;
			}


			// Food spawns only for a tamed animal whose TamedDays is at least 1; a missing
			// condition gives false.
			return this.animalCondition.IsTamed && this.animalCondition.TamedDays >= 1;
		}
	}
}
