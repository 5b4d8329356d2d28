/*
 * Swaps the model under this object for a fresh instance of modelPrefab while keeping the old
 * holder's local scale. It runs in Awake when isAutoReplace is set, or later through ReplaceModel
 * after ModelPrefab has supplied a prefab; once it succeeds, isReplaced makes later calls do
 * nothing.
 */
using UnityEngine;

namespace BRIMELIN
{

	internal class ModelPrefabReplacer : MonoBehaviour
	{
		[SerializeField] GameObject modelPrefab;
		[SerializeField] bool isAutoReplace = true;
		bool isReplaced;

		public GameObject ModelPrefab { set { modelPrefab = value; } }

		void Awake()
		{
			if( isAutoReplace ) ReplaceModel();
		}

		/// <summary>
		/// モデルを置き換える
		/// </summary>
		public void ReplaceModel()
		{
			if( isReplaced ) return;
			// With no prefab the flag stays false, so a later call made after setting ModelPrefab
			// still works.
			if( modelPrefab == null ) return;

			// Holderを探して存在したら削除
			GameObject modelHolder = null;
			// Only direct children are checked, and the first one whose name contains "Holder" is
			// used.
			foreach( Transform child in transform )
			{
				if( child.name.Contains( "Holder" ) )
				{
					modelHolder = child.gameObject;
					break;
				}
			}

			// デフォルトを1に
			Vector3 localScale = Vector3.one;

			if( modelHolder )
			{
				localScale = modelHolder.transform.localScale;
				// DestroyImmediate removes the old holder at once rather than at frame end, so it
				// is gone before the new model is added.
				DestroyImmediate( modelHolder );
			}

			// 置き換え!
			var newModel = Instantiate( modelPrefab );
			newModel.transform.parent = transform;
			newModel.transform.localPosition = Vector3.zero;
			newModel.transform.localEulerAngles = Vector3.zero;
			newModel.transform.localScale = localScale;
			// Instantiate adds "(Clone)" to the name, so the prefab's plain name is set back.
			newModel.name = modelPrefab.name;

			isReplaced = true;
		}
	}

}
