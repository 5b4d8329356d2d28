/*
 * Shows a help tip when the player comes near this object. CheckCondition looks up the tip's
 * state. If the tip has already been displayed, it destroys the whole object or just this
 * component; otherwise it enables the per-frame check in Update. Update then asks HelpTipsManager
 * to trigger the tip while the player is within onTriggerDistance, no overlay UI scene is active,
 * and the trigger condition holds.
 */
using UnityEngine;
namespace BRIMELIN 
{
	public class HelpTipsTriggerGeneral : ConditionChecker
	{
		public enum TriggerCondition
		{
			Normal,
			HaveDragonManure
		}

		[SerializeField, ImportableObjectReference(typeof(HelpTips))] 
		private HelpTips tipsData;

		[SerializeField]
		private float onTriggerDistance = 5.0f;

		[SerializeField]
		private bool isDrawGizmo = true;

		[SerializeField]
		private TriggerCondition condition;

		[SerializeField, Header("ゲームオブジェクトそのものを破壊するか")]
		private bool isDestroyObj = false;

		private bool isFinishCheckCondition = false;
		private HelpTipsCondition tipsCondition;

		protected override void CheckCondition()
		{
			HelpTipsConditionRepository repository = SingletonMonoBehaviour<HelpTipsConditionRepository>.CheckInstance;
			if (repository == null)
			{
				return;
			}
			// If the repository or the tip's condition is missing, the flag stays false and Update
			// does nothing.
			this.tipsCondition = repository.Find(tipsData);
			if (this.tipsCondition == null)
			{
				return;
			}
			if (this.tipsCondition.IsDisplayed)
			{
				// すでに表示されているので、以降のチェックが不要なので自身を破壊しておきます
				if (this.isDestroyObj)
				{
					UnityEngine.Object.Destroy(base.gameObject);
					this.IsDestroyed = true;
				}
				else
				{
					UnityEngine.Object.Destroy(this);
				}
				return;
			}
			this.isFinishCheckCondition = true;
		}

		void Update()
		{
			if (!this.isFinishCheckCondition)
			{
				return;
			}
			if (!PlayerController.ActiveInstance)
			{
				return;
			}
			if (SceneSequencer.Instance.IsOverlayUIScene)
			{
				return;
			}

			Transform playerTransform = PlayerController.ActiveInstance.transform;
			// 範囲チェック
			float dist = Vector3.Distance(this.transform.position, playerTransform.position);
			// 範囲外なら終了
			if (dist > this.onTriggerDistance)
			{
				return;
			}
			//トリガー条件が合ってなかったら終了
			if (!this.CheckTriggerCondition())
			{
				return;
			}

			// Nothing here prevents repeat calls, so this runs on each frame while every check
			// passes.
			SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTriggerGeneric(this.tipsCondition, DialogueManager.Timing.NoWait);
		}

		/// <summary>
		/// トリガー条件が合っているかチェック
		/// </summary>
		/// <returns>合っていたらtrue</returns>
		private bool CheckTriggerCondition()
		{
			switch (this.condition)
			{
				case TriggerCondition.Normal:
				default:
					break;

				//ドラゴンのフンを持っていたら
				case TriggerCondition.HaveDragonManure:
					// HaveDragonManure needs at least one dragon manure in the inventory.
					int count = SingletonMonoBehaviour<ItemInventory>.Instance.DragonManure.Count;
					if (count <= 0)
					{
						return false;
					}
					break;
			}

			return true;
		}

	}
}
