/*
 * Instantiates particle prefabs as children of this object at a fixed local offset and tracks them
 * in a list. When auto destroy is on, Update drops each entry whose ParticleSystem has been
 * destroyed and destroys its parent instance as well.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
	/// <summary>
	/// 指定された位置にパーティクルを設置する
	/// </summary>
	public class PlayParticleAttachment : MonoBehaviour {


		#region parameter
		/// <summary> インスタンスを生成するプレハブのデフォルト</summary>
		[SerializeField]
		GameObject defaultPrefab;
		/// <summary>自動で削除するかどうか</summary>
		[SerializeField]
		bool isAutoDestroy;
		/// <summary>オフセット</summary>
		[SerializeField]
		Vector3 offset = Vector3.zero;
		#endregion

		/// <summary>生成したパーティクル</summary>
		[System.Serializable]
		public class ParticleElement {

			/// <summary>パーティクル</summary>
			ParticleSystem particle;
			/// <summary>パーティクルの親オブジェクト</summary>
			GameObject particleObj;

			public ParticleSystem Particle {
				get { return particle; }
				set { particle = value; }
			}
			public GameObject PartilceObj {
				get { return particleObj; }
				set { particleObj = value; }
			}
		}

		/// <summary>生成したパーティクルのリスト</summary>
		List<ParticleElement> particleList = new List<ParticleElement>();

		/// <summary>
		/// パーティクルを生成する
		/// </summary>
		/// <param name="particlePrefab">生成するプレハブの指定</param>
		/// <param name="isLoop">ループさせるかどうか</param>
		public void InstantiateParticle (GameObject particlePrefab = null , bool isLoop = false) {
			// The bool test treats a null or destroyed argument as absent, so calling with no
			// argument uses defaultPrefab.
			GameObject prefab = particlePrefab == false ? defaultPrefab : particlePrefab;
			//引数の設定
			GameObject instance = Instantiate<GameObject> ( prefab , transform , false );
			//オフセットの指定
			instance.transform.localPosition = offset;
			ParticleElement element = new ParticleElement ();
			element.PartilceObj = instance;
			element.Particle = instance.GetComponentInChildren<ParticleSystem> ();
			//ループ処理
			var module = element.Particle.main;
			// The loop flag is set on the first ParticleSystem found in the instance's hierarchy.
			// That is also the component Update watches.
			module.loop = isLoop;
			particleList.Add ( element );
		}

		void Update () {
			if ( isAutoDestroy == false ) {
				return;
			}
			if ( particleList.Count == 0 ) {
				return;
			}

			// Walking backwards lets RemoveAt run without skipping entries.
			for ( int i = particleList.Count - 1 ; i >= 0 ; i-- ) {
				var element = particleList[i];
				//　パーティクルが破棄されていることを確認
				if ( element.Particle != null ) {
					continue;
				}
				//パーティクルオブジェクト（親）を削除
				Destroy ( element.PartilceObj );
				particleList.RemoveAt ( i );
			}
		}
	}
}
