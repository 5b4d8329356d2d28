/*
 * Declares per-layer texture settings inside a component that requires a MeshRenderer.
 */
using UnityEngine;

namespace MeshPainter
{
	[RequireComponent(typeof(MeshRenderer))]
	public class MeshPaint : MonoBehaviour
	{
		/// <summary>
		/// Serializable, so each layer's texture, normal map and tiling show in the inspector; the
		/// properties read and write those fields directly.
		/// </summary>
		[System.Serializable]
		public class Detail
		{
			[SerializeField]
			private Texture2D _texture;
			[SerializeField]
			private Texture2D _normal;
			[SerializeField]
			private Vector2 _tiling;

			public Texture2D Texture
			{
				get { return _texture; }
				set { _texture = value; }
			}

			public Texture2D Normal
			{
				get { return _normal; }
				set { _normal = value; }
			}

			public Vector2 Tiling
			{
				get { return _tiling; }
				set { _tiling = value; }
			}
		}
	}
}
