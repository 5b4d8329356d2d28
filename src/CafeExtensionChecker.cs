/*
 * Decides, when the base checker runs, whether a café renovation object fits the current stage.
 * Objects whose exterior comes after the current one in the spawner's list are destroyed and
 * flagged; others keep the object and lose only this component.
 */
using UnityEngine;

namespace BRIMELIN
{
	// カフェ改装の条件をチェックして、満たしていたら適用するクラス
	public class CafeExtensionChecker : ConditionChecker
	{
		[SerializeField]
		private CafeExterior cafeExterior = null;

		protected override void CheckCondition()
		{
			CafeExteriorSpawner cafeExteriorSpawner = CafeExteriorSpawner.CheckInstance;
			if (cafeExteriorSpawner == null)
			{
				return;
			}

			// 他の条件をまだ満たしていない改装だったら消す
			bool isDestroyTarget = !cafeExteriorSpawner.CheckLevel(this.cafeExterior, this.gameObject);
			if (isDestroyTarget == true)
			{
				Object.Destroy(this.gameObject);

				// 消滅フラグをセット
				this.IsDestroyed = true;
			}
			else
			{
				// 機能は不要になったので消しておく
				Object.Destroy(this);
			}
		}
	}
}
