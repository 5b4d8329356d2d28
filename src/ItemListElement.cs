/*
 * Holds one grid cell's count text and image behind read-only properties.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ItemListElement : MonoBehaviour
	{
		[SerializeField]
		private Text numText = null;

		[SerializeField]
		private Image image = null;

		public Text NumText
		{
			get
			{
				return this.numText;
			}
		}

		public Image Image
		{
			get
			{
				return this.image;
			}
		}
	}
}
