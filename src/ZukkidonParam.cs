/*
 * Stores tuning values for another creature type as a ScriptableObject asset, created through the
 * menu path in the attribute. The values cover field of view, walk and run speeds with rarity
 * increments, threat and rush behaviour, two notice distances, homing angles, attack power, a drop
 * offset and a capture distance. Each is a private serialized field labelled by its Header in the
 * Inspector and read through a getter-only property, so the asset cannot be altered through this
 * class. Initializer values only seed newly created assets.
 */
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// ズッキードンのパラメータ
	/// </summary>
	[CreateAssetMenu (menuName = "BRIMELIN/FieldAnimal/Data/ZukkidonParam")]
	public class ZukkidonParam : FieldAnimalParamBase {

		/// <summary>基本視野角度</summary>
		[SerializeField]
		[Header ("基本視野角度")]
		float baseFieldOfView = 10.0f;
		/// <summary>レアリティによる視野の増加値</summary>
		[SerializeField]
		[Header ("レアリティによる視野の増加値")]
		float rarityAddView = 5.0f;

		/// <summary>歩き状態の速度</summary>
		[SerializeField]
		[Header("歩き状態の速度")]
		float baseAgentWalkSpeed = 0.4f;
		/// <summary>走り状態の基本速度</summary>
		[SerializeField]
		[Header("走り状態の基本速度")]
		float baseAgentRunSpeed = 1.1f;
		/// <summary>レアリティによる初速増加値（走り)</summary>
		[SerializeField]
		[Header("レアリティによる初速増加値（走り)")]
		float rarityAddVelocity = 0.4f;
		/// <summary>レアリティによる最大速度増加値（走り</summary>
		[SerializeField]
		[Header("レアリティによる最大速度増加値（走り")]
		float rarityAddSpeed = 0.34f;

		/// <summary>威嚇状態時に突進してくる距離</summary>
		[SerializeField]
		[Header ("威嚇状態時に突進してくる距離")]
		float rushDistance = 3.5f;
		/// <summary>威嚇状態解除時間</summary>
		[SerializeField]
		[Header ("威嚇状態解除時間")]
		float threatResetTime = 10.0f;

		/// <summary>プレイヤーが近づいたら気づく距離</summary>
		[SerializeField]
		[Header("プレイヤーが近づいたら気づく距離")]
		float noticeDistance = 1.8f;
		/// <summary>プレイヤーが視野に入ったら気づく距離</summary>
		[SerializeField]
		[Header("プレイヤーが視野に入ったら気づく距離")]
		float visibleDistance = 5.0f;

		/// <summary>突進継続時間</summary>
		[SerializeField]
		[Header ("突進継続時間")]
		float rushTime = 6.0f;
		/// <summary>基本追尾角度/秒</summary>
		[SerializeField]
		[Header ("基本追尾角度/秒")]
		float baseHomingAngle = 45.0f;
		/// <summary>レアリティによる追尾角度の増加値</summary>
		[SerializeField]
		[Header ("レアリティによる追尾角度の増加値")]
		float addHomingAngle = 25.0f;

		/// <summary>プレイヤーを吹き飛ばす力</summary>
		[SerializeField]
		[Header ("プレイヤーを吹き飛ばす力")]
		float attackPower = 4.0f;


		/// <summary>ドロップアイテムの出現位置オフセット</summary>
		[SerializeField]
		[Header ("ドロップアイテムの出現位置オフセット")]
		Vector3 dropItemOffset = Vector3.zero;
		/// <summary>ドラゴンに攻撃されて死ぬ距離</summary>
		[SerializeField]
		[Header ("ドラゴンに攻撃されて死ぬ距離")]
		float capturedDistance = 2.0f;


		/// <summary>基本視野角度</summary>
		public float BaseFieldOfView {
			// Returned raw, default 10.0. The rarity increment sits separately in RarityAddView,
			// and no clamping happens here.
			get { return baseFieldOfView; }
		}
		/// <summary>レアリティによる視野の増加値</summary>
		public float RarityAddView {
			get { return rarityAddView; }
		}

		/// <summary>歩き状態の速度</summary>
		public float BaseAgentWalkSpeed {
			get { return baseAgentWalkSpeed; }
		}
		/// <summary>走り状態の基本速度</summary>
		public float BaseAgentRunSpeed {
			// Defaults give a run speed of 1.1 against a walk speed of 0.4, with the rarity
			// increments for running kept separate.
			get { return baseAgentRunSpeed; }
		}
		/// <summary>レアリティによる初速増加値（走り)</summary>
		public float RarityAddVelocity {
			get { return rarityAddVelocity; }
		}
		/// <summary>レアリティによる最大速度増加値（走り</summary>
		public float RarityAddSpeed {
			get { return rarityAddSpeed; }
		}

		/// <summary>威嚇状態時に突進してくる距離</summary>
		public float RushDistance {
			get { return rushDistance; }
		}
		/// <summary>威嚇状態解除時間</summary>
		public float ThreatResetTime {
			get { return threatResetTime; }
		}

		/// <summary>プレイヤーが近づいたら気づく距離</summary>
		public float NoticeDistance {
			// Two radii are stored: a near one, 1.8 by default, and a visible one, 5.0. This class
			// does not enforce that the near radius is the smaller.
			get { return noticeDistance; }
		}
		/// <summary>プレイヤーが視野に入ったら気づく距離</summary>
		public float VisibleDistance {
			get { return visibleDistance; }
		}

		/// <summary>突進継続時間</summary>
		public float RushTime {
			get { return rushTime; }
		}
		/// <summary>基本追尾角度/秒</summary>
		public float BaseHomingAngle {
			// The Header gives this as degrees per second, default 45, with a rarity-based
			// increase of 25 stored separately in AddHomingAngle.
			get { return baseHomingAngle; }
		}
		/// <summary>レアリティによる追尾角度の増加値</summary>
		public float AddHomingAngle {
			get { return addHomingAngle; }
		}

		/// <summary>プレイヤーを吹き飛ばす力</summary>
		public float AttackPower {
			get { return attackPower; }
		}

		/// <summary>ドロップアイテムの出現位置オフセット</summary>
		public Vector3 DropItemOffset {
			// Vector3 is a struct, so this returns a copy of the stored offset.
			get { return dropItemOffset; }
		}
		/// <summary>ドラゴンに攻撃されて死ぬ距離</summary>
		public float CapturedDistance {
			// Default 2.0. Like every value here, it is read-only at runtime and comes from the
			// asset.
			get { return capturedDistance; }
		}
	}
}
