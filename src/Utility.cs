/*
 * Static helpers with no shared state beyond two constants: a depth-first name search through a
 * hierarchy, scene component lookup, asset bundle path building, yaw-only facing, gizmo
 * rectangles, a downward raycast that maps ground tags to FootStepResult, toggling light shafts on
 * the main camera, and building a hierarchy path string.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 共通の便利関数
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// 足元の地面の種類(足音・足跡の切り替え用)
		/// </summary>
		public enum FootStepResult
		{
			Grass,
			Road,
			Sand,
			Other,
		}

		// アセットバンドルに入れたアセットのパスの先頭
		private const string AssetBundleAssetRoot = "assets/brimelin/";

		// 足元を調べるレイの開始位置の高さ
		private const float FootStepRayOffset = 0.1f;

		/// <summary>
		/// 子孫から名前でTransformを探す(非アクティブも含む、深さ優先)
		/// </summary>
		public static Transform FindDeepChild(Transform parent, string name, bool warning = true)
		{
			Transform result = FindDeepChildInner(parent, name);
			if (result == null && warning)
			{
				Debug.LogWarningFormat("FindDeepChild: {0} not found in {1}", name, parent.name);
			}
			return result;
		}

		private static Transform FindDeepChildInner(Transform parent, string name)
		{
			// Each child is compared and then searched into before its next sibling, so a match
			// deep under an earlier child wins over a shallower later one; parent itself is never
			// compared.
			for (int i = 0; i < parent.childCount; ++i)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				Transform result = FindDeepChildInner(child, name);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// シーン中のコンポーネントを探す。名前を指定するとそのGameObjectのものだけ。
		/// </summary>
		public static T FindComponent<T>(string gameObjectName = null)
			where T : Component
		{
			// The first match in the order FindObjectsOfType returns is used; with no name, that
			// is simply the first component of type T found.
			foreach (T component in Object.FindObjectsOfType<T>())
			{
				if (gameObjectName == null || component.gameObject.name == gameObjectName)
				{
					return component;
				}
			}
			return null;
		}

		/// <summary>
		/// アセットバンドル内のアセットのパス(例「assets/brimelin/audios/se/decide.wav」)
		/// </summary>
		public static string GetAssetBundleAssetPath(string assetBundleName, string fileName, string extension)
		{
			// The whole path is lower-cased, names included: ("Audios/SE", "Decide", "wav") gives
			// "assets/brimelin/audios/se/decide.wav".
			return (AssetBundleAssetRoot + assetBundleName + "/" + fileName + "." + extension).ToLower();
		}

		/// <summary>
		/// アセット1つだけのアセットバンドルのアセットのパス(例「assets/brimelin/menusprites/help/a.png」)
		/// 拡張子の代わりにファイル名(拡張子付き)を渡すとバンドルのフォルダ内のそのファイルになる。
		/// </summary>
		public static string GetAssetBundleAssetPath(string assetBundleName, string extension)
		{
			// A dot marks a file name: ("help", "a.png") gives "assets/brimelin/help/a.png", while
			// ("help", "png") gives "assets/brimelin/help.png".
			if (extension.Contains("."))
			{
				return (AssetBundleAssetRoot + assetBundleName + "/" + extension).ToLower();
			}
			return (AssetBundleAssetRoot + assetBundleName + "." + extension).ToLower();
		}

		/// <summary>
		/// 水平方向だけ回して対象の方を向く
		/// </summary>
		public static void LookAtXY(Transform transform, Transform target)
		{
			LookAtXY(transform, target.position);
		}

		public static void LookAtXY(Transform transform, Vector3 target)
		{
			Vector3 direction = target - transform.position;
			// y is dropped so only yaw changes; a target straight above or below leaves a zero
			// vector, and the rotation is then left as it is.
			direction.y = 0f;
			if (direction.sqrMagnitude <= 0f)
			{
				return;
			}
			transform.rotation = Quaternion.LookRotation(direction);
		}

		/// <summary>
		/// XY平面の矩形を奥行きzに描く
		/// </summary>
		public static void GizmosDrawRect(Rect rect, float z, Color color)
		{
			Gizmos.color = color;
			Vector3 a = new Vector3(rect.xMin, rect.yMin, z);
			Vector3 b = new Vector3(rect.xMax, rect.yMin, z);
			Vector3 c = new Vector3(rect.xMax, rect.yMax, z);
			Vector3 d = new Vector3(rect.xMin, rect.yMax, z);
			Gizmos.DrawLine(a, b);
			Gizmos.DrawLine(b, c);
			Gizmos.DrawLine(c, d);
			Gizmos.DrawLine(d, a);
		}

		/// <summary>
		/// 足元(distanceまで)の地面(Groundレイヤー)のタグから種類を調べる
		/// </summary>
		public static FootStepResult CheckFootStepResult(Vector3 position, float distance)
		{
			int groundLayer = 1 << LayerMask.NameToLayer("Ground");
			RaycastHit hit;
			// The ray starts 0.1 above position and is 0.1 longer, so it still catches ground
			// level with or slightly above the feet; with distance 1 it runs from y + 0.1 down to
			// y - 1.
			if (!Physics.Raycast(position + Vector3.up * FootStepRayOffset, Vector3.down, out hit, distance + FootStepRayOffset, groundLayer))
			{
				return FootStepResult.Other;
			}

			// Tags other than these three, including untagged ground, fall through to Other.
			switch (hit.collider.tag)
			{
			case "Grass":
				return FootStepResult.Grass;
			case "Road":
				return FootStepResult.Road;
			case "Sand":
				return FootStepResult.Sand;
			}
			return FootStepResult.Other;
		}

		/// <summary>
		/// メインカメラのライトシャフト(uSky)の有効・無効
		/// </summary>
		public static void LightShaftsEnable(bool enable)
		{
			Camera camera = Camera.main;
			if (camera == null)
			{
				return;
			}
			usky.uSkyLightShafts lightShafts = camera.GetComponent<usky.uSkyLightShafts>();
			if (lightShafts != null)
			{
				lightShafts.enabled = enable;
			}
		}

		/// <summary>
		/// 階層のパス(親からmaxDepth段まで、separatorで区切る)
		/// </summary>
		public static string GetPath(Transform transform, string separator, int maxDepth)
		{
			List<string> names = new List<string>();
			// Names are collected from transform upward, so maxDepth keeps the nearest levels: for
			// A/B/C starting at C with maxDepth 2 the result is "B/C"; maxDepth 0 or less gives an
			// empty string.
			for (Transform current = transform; current != null && names.Count < maxDepth; current = current.parent)
			{
				names.Add(current.name);
			}
			names.Reverse();

			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < names.Count; ++i)
			{
				if (i > 0)
				{
					builder.Append(separator);
				}
				builder.Append(names[i]);
			}
			return builder.ToString();
		}
	}
}
