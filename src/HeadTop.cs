using UnityEngine;

namespace BRIMELIN
{
	///<summary> 頭の天辺がどこか調べる </summary>
	public class HeadTop : MonoBehaviour
	{
		/// <summary>
		/// 頭Transform
		/// </summary>
		private Transform headTransform = null;

		/// <summary>
		/// イベントシーンアニメーション変更コンポーネント
		/// </summary>
		private EventSceneAnimationChanger animationChanger = null;

		/// <summary>
		/// アニメーションビューワーキャラクタ
		/// </summary>
		private AnimationViewerCharacter animationViewerCharacter = null;

		/// <summary>
		/// 位置表示球体サイズ
		/// </summary>
		[SerializeField]
		private float sphereSize = 0.03f;

		/// <summary>
		/// 頭の名前
		/// </summary>
		[SerializeField]
		private string headName = "Head";

		/// <summary>
		/// 頭Transformのオフセット値
		/// </summary>
		[SerializeField]
		private Vector3 headTopOffset = Vector3.zero;

		/// <summary>
		/// 更新を行う移動量
		/// </summary>
		[SerializeField]
		private float threshold = 0.05f;

		/// <summary>
		/// 以前のPosition
		/// </summary>
		private Vector3 previousPosition = Vector3.zero;

		/// <summary>
		/// 現在のPosition
		/// </summary>
		private Vector3 currentPosition = Vector3.zero;

		/// <summary>
		/// アニメーションクリップ名
		/// </summary>
		private string currentClipName = string.Empty;

		///<summary> 開始時の処理 </summary>
		private void Start()
		{
			SetHeadTransform();
			UpdateHeadTop(true);

			// 表示に必要なコンポーネントを取得
			animationChanger = transform.parent.GetComponentInChildren<EventSceneAnimationChanger>();
			animationViewerCharacter = GetComponentInParent<AnimationViewerCharacter>();
		}

		/// <summary>
		/// 破棄時
		/// </summary>
		private void OnDestroy()
		{
			transform.position = Vector3.zero;
		}

		///<summary> LateUpdateの処理 </summary>
		private void LateUpdate()
		{
			bool force = false;

			// 再生中のアニメーションクリップ名の取得
			string clipName = GetCurrentClipName();

			// 以前のアニメーションと違っていたら
			if (currentClipName != clipName)
			{
				currentClipName = clipName;
				force = true;
			}

			// 頭位置更新
			UpdateHeadTop(force);
		}

		///<summary> パラメータ値を変更した時に呼ばれる </summary>
		private void OnValidate()
		{
			headTransform = null;
			SetHeadTransform();

			if (headTransform == null)
			{

				Debug.LogErrorFormat("{0}: headTransform is null. '{1}' is not found.", transform.parent.name, headName);
			}
		}

		///<summary> Transformの場所を表すデバッグ描画 </summary>
		private void OnDrawGizmos()
		{
			SetHeadTransform();

			// 以前の色を記録
			var oldColor = Gizmos.color;

			// gizmo用の色に設定
			Gizmos.color = Color.green;

			// 全表示位置に対してのデバッグ表示
			Gizmos.DrawSphere(currentPosition, sphereSize);

			// 設定色を元に戻す
			Gizmos.color = oldColor;
		}

		/// <summary>
		/// 頭Transformのセット
		/// </summary>
		private void SetHeadTransform()
		{
			if (headTransform != null)
			{
				return;
			}

			headTransform = Utility.FindDeepChild(transform.parent, headName, false);
		}

		/// <summary>
		/// 頭位置の更新
		/// </summary>
		private void UpdateHeadTop(bool force)
		{
			if (headTransform == null)
			{
				return;
			}

			// 頭のスケールに合わせてオフセット値を補正
			Vector3 offset = headTopOffset * headTransform.lossyScale.y;
			// オフセット値後の位置算出
			var newPosition = headTransform.position + transform.TransformDirection(offset);

			var distance = Vector3.Distance(newPosition, currentPosition);

			// しきい値の時、かつ頭位置の移動距離を超えていたら、頭位置の場所を更新
			if (distance >= threshold || force)
			{
				// 古い位置を更新&新しい位置の更新
				previousPosition = currentPosition;
				currentPosition = newPosition;

				// 位置の更新
				transform.position = currentPosition;
			}
		}

		/// <summary>
		/// 再生中のアニメーションクリップ名の取得 //　常に現在再生しているアニメーションのクリップ名を返す
		/// </summary>
		private string GetCurrentClipName()
		{
			// クリップ名
			if (animationChanger && animationChanger.IsActiveAndEnabled)
			{
				// 再生中のアニメーションクリップ名を取得
				return animationChanger.CurrentBaseClip.name;
			}

			// 表示確認用にもアニメーションクリップを取得して表示
			// アニメクリップ名呼び出し
			if (animationViewerCharacter && animationViewerCharacter.IsActiveAndEnabled)
			{
				var layerParam = animationViewerCharacter.GetLayerParam(AnimationViewerCharacter.Layer.Base);
				if (!layerParam.animationNames.IsNullOrEmpty())
				{
					return layerParam.animationNames[layerParam.animationIndex];
				}
			}

			return string.Empty;
		}
	}
}
