/*
 * Swaps the café's exterior model to match main-story progress, or the gallery progress when
 * gallery mode is on. On start and on each scene-start event it finds the exterior whose
 * start-inclusive, end-exclusive progress range holds that value. It then clears the relay
 * object's children and instantiates that exterior's prefab from its asset bundle. CheckLevel lets
 * other objects compare their exterior's place in the list with the current one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	// カフェ改装処理クラス
	public class CafeExteriorSpawner : SingletonMonoBehaviour<CafeExteriorSpawner>
	{
		// 差し替え処理をする先の場所
		public ObjectRelay cafeExteriorRelay;

		// 改装条件のリスト
		public List<CafeExterior> cafeExteriors;

		// 指定したモデルに、カフェの外装を差し替えます
		public void Replace(CafeExterior cafeExterior)
		{
			if (this.cafeExteriorRelay == null)
			{
				return;
			}

			if (this.cafeExteriorRelay.relayObject == null)
			{
				return;
			}
			
			if (cafeExterior == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(cafeExterior.assetBundleName) || string.IsNullOrEmpty(cafeExterior.fileName))
			{
				return;
			}

			// 子の要素をぜんぶ削除する
			GameObject parentObject = this.cafeExteriorRelay.relayObject;
			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// the loop and every child is visited.
			for (int i = 0; i < parentObject.transform.childCount; i++)
			{
				Transform child = parentObject.transform.GetChild(i);

				Object.Destroy(child.gameObject);
			}

			// 新規的なものを作る
			AssetBundleReference assetBundleReference = AssetBundleRepository.Instance.Load(cafeExterior.assetBundleName, true);
			string exteriorAssetPath = Utility.GetAssetBundleAssetPath(cafeExterior.assetBundleName, cafeExterior.fileName, "prefab");
			GameObject exteriorOrigin = assetBundleReference.AssetBundle.LoadAsset<GameObject>(exteriorAssetPath);

			GameObject exteriorObject = Object.Instantiate<GameObject>(exteriorOrigin, parentObject.transform);
			exteriorObject.transform.localPosition = Vector3.zero;
			exteriorObject.transform.localEulerAngles = Vector3.zero;
		}

		// 現時点で改装された状態にする必要があるかどうか
		public bool CheckLevel(CafeExterior cafeExterior, GameObject obj)
		{
			CafeExterior currentExterior = this.CurrentCafeExterior();
			if (currentExterior == null)
			{
				return false;
			}

			// Both indices start at 0, so an exterior missing from the list counts as the first
			// stage and passes. Example: with list [A, B, C] and current B, A and B return true
			// and C returns false.
			int cafeExteriorIndex = 0;
			int currentExteriorIndex = 0;
			for (int i = 0; i < this.cafeExteriors.Count; i++)
			{
				// 同じ要素を見つけたらインデックスを保存する
				if (cafeExterior == this.cafeExteriors[i])
				{
					cafeExteriorIndex = i;
				}

				if (currentExterior == this.cafeExteriors[i])
				{
					currentExteriorIndex = i;
				}
			}

			return cafeExteriorIndex <= currentExteriorIndex;
		}

		// 現時点でのカフェの外観をかえす
		public CafeExterior CurrentCafeExterior()
		{
			int progress = QuestConditionRepository.Instance.MainQuestCurrentTaskProgress;

			if (GallerySceneManager.Instance.IsGalleryMode == true)
			{
				progress = GallerySceneManager.Instance.GalleryProgress;
			}

			return this.FindCafeExterior(progress);
		}

		private void Start()
		{
			// シーンが始まったら再設定
			this.OnStartScenes();
			SceneSequencer.instance.OnStartedScenes += this.OnStartScenes;
		}

		private void OnDestroy()
		{
			if (SceneSequencer.CheckInstance != null)
			{
				SceneSequencer.Instance.OnStartedScenes -= this.OnStartScenes;
			}
		}

		private void OnStartScenes()
		{
			if (this.cafeExteriorRelay == null)
			{
				return;
			}

			if (this.cafeExteriorRelay.relayObject == null)
			{
				return;
			}

			CafeExterior cafeExterior = this.CurrentCafeExterior();
			if (cafeExterior == null)
			{
				return;
			}

			this.Replace(cafeExterior);
		}

		// メインストーリーの進行度から、それに合わせた外装をかえす
		private CafeExterior FindCafeExterior(int progress)
		{
			// Find returns the first match in list order, or null if no range holds the progress.
			// endProgress is exclusive, so progress 5 misses a range of 0 to 5.
			var cafeExterior = this.cafeExteriors.Find(x => x.startProgress <= progress && progress < x.endProgress);

			return cafeExterior;
		}
	}
}
