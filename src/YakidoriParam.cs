/*
 * Holds tuning values for one creature type as a ScriptableObject asset, created from the menu
 * path in the attribute. Each value is a private serialized field, edited in the Inspector under
 * its Header label and exposed through a getter-only property. Nothing at runtime can change the
 * asset through this class. The field initializers are only defaults for newly created assets; an
 * existing asset keeps the values saved in it.
 */
using UnityEngine;

namespace BRIMELIN {

	/// <summary>
	/// 焼き鳥のパラメータ
	/// </summary>
	[CreateAssetMenu (menuName = "BRIMELIN/FieldAnimal/Data/YakidoriParam")]
	public class YakidoriParam : FieldAnimalParamBase {

		/// <summary>Idle時のスピード</summary>
		[SerializeField]
		[Header ("Idle時のスピード")]
		float idleSpeed = 0.5f;
		/// <summary>プレイヤーに気づく距離</summary>
		[SerializeField]
		[Header ("プレイヤーに気づく距離")]
		float noticeDistance = 4.0f;
		/// <summary>逃げる時の最大速度</summary>
		[SerializeField]
		[Header ("逃げる時の最大速度")]
		float baseEscapeSpeed = 1.0f;
		/// <summary>逃げる時の初速</summary>
		[SerializeField]
		[Header ("逃げる時の初速")]
		float baseEscapeAcceleration = 1.5f;

		/// <summary>レアリティによる気配感知の増加値</summary>
		[SerializeField]
		[Header ("レアリティによる気配感知の増加値")]
		float addNoticeDistance = 0.4f;
		/// <summary>レアリティによる初速増加値</summary>
		[SerializeField]
		[Header ("レアリティによる初速増加値")]
		float addAcceleration = 0.4f;
		/// <summary>レアリティによる最大速度増加値</summary>
		[SerializeField]
		[Header ("レアリティによる最大速度増加値")]
		float addSpeed = 0.3f;
		/// <summary>レアリティによる羽ばたき加速増加値</summary>
		[SerializeField]
		[Header ("レアリティによる羽ばたき加速増加値")]
		float addFlapSpeed = 0.6f;

		/// <summary>連続飛行可能時間</summary>
		[SerializeField]
		[Header ("連続飛行可能時間")]
		float continuousFlightTime = 10.0f;
		/// <summary>休憩時間</summary>
		[SerializeField]
		[Header ("休憩時間")]
		float hoveringTime = 5.0f;

		/// <summary>Escape状態時にプレイヤーから離れたらIdle状態に戻る距離</summary>
		[SerializeField]
		[Header ("Escape状態時にプレイヤーから離れたらIdle状態に戻る距離")]
		float returnToIdleDistance = 10.0f;


		/// <summary>ドロップアイテムの出現位置オフセット</summary>
		[SerializeField]
		[Header ("ドロップアイテムの出現位置オフセット")]
		Vector3 dropItemOffset = Vector3.zero;


		/// <summary>Idle時のスピード</summary>
		public float IdleSpeed {
			get { return idleSpeed; }
		}
		/// <summary>プレイヤーに気づく距離</summary>
		public float NoticeDistance {
			// The default notice distance is 4.0, while ReturnToIdleDistance defaults to 10.0.
			// Both are distances to the player, so the defaults leave a gap between them.
			get { return noticeDistance; }
		}
		/// <summary>逃げる時の最大速度</summary>
		public float BaseEscapeSpeed {
			get { return baseEscapeSpeed; }
		}
		/// <summary>逃げる時の初速</summary>
		public float BaseEscapeAcceleration {
			get { return baseEscapeAcceleration; }
		}

		/// <summary>レアリティによる気配感知の増加値</summary>
		public float AddNoticeDistance {
			// This and the other Add values are returned as stored; this class applies no rarity
			// scaling itself.
			get { return addNoticeDistance; }
		}
		/// <summary>レアリティによる初速増加値</summary>
		public float AddAcceleration {
			get { return addAcceleration; }
		}
		/// <summary>レアリティによる最大速度増加値</summary>
		public float AddSpeed {
			get { return addSpeed; }
		}
		/// <summary>レアリティによる羽ばたき加速増加値</summary>
		public float AddFlapSpeed {
			get { return addFlapSpeed; }
		}

		/// <summary>連続飛行可能時間</summary>
		public float ContinuousFlightTime {
			// Defaults are 10.0 for continuous flight and 5.0 for hovering, and both can be
			// changed per asset.
			get { return continuousFlightTime; }
		}
		/// <summary>休憩時間</summary>
		public float HoveringTime {
			get { return hoveringTime; }
		}

		/// <summary>Escape状態時にプレイヤーから離れたらIdle状態に戻る距離</summary>
		public float ReturnToIdleDistance {
			get { return returnToIdleDistance; }
		}

		/// <summary>ドロップアイテムの出現位置オフセット</summary>
		public Vector3 DropItemOffset {
			// Vector3 is a struct, so callers receive a copy and cannot alter the stored offset
			// through this property.
			get { return dropItemOffset; }
		}
	}
}
