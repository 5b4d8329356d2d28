/*
 * Drives one menu entry's visuals: name text, icon image and an optional tag badge with a
 * localized label. Callers set the name, color or alpha, and SetTag shows a badge whose sprite is
 * picked from tagSprites by the TagType value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuItemElement : MonoBehaviour
	{
		/// <summary>
		/// Values index tagSprites, so the serialized array must be ordered Cafe, New, Repaired,
		/// NotRepaired.
		/// </summary>
		public enum TagType
		{
			Cafe,
			New,
			Repaired,
			NotRepaired,
		}

		[SerializeField]
		private LocalizedTextReference textReference = default;
		[SerializeField] private Text nameText = default;
		public Text NameText { get { return nameText; } }
		[SerializeField] private Image image = default;
		public Image Image { get { return image; } set { image = value; } }
		[SerializeField] private Text tagText = default;
		[SerializeField] private Image tagImage = default;
		public Image TagImage { get { return tagImage; }}
		[SerializeField] private Sprite[] tagSprites = default;

		[SerializeField] private Color defaultColor = Color.white;
		[SerializeField] private Color warningColor = Color.red;
		[SerializeField] private Vector3 defaultTextPos = Vector3.zero;
		[SerializeField] private Vector3 tagTextPos = Vector3.zero;

		public Color GetNameTextColor()
		{
			return nameText.color;
		}

		public void SetName(string name)
		{
			// Moves the name back to its untagged position, so SetTag must come after SetName for
			// the tag offset to stay.
			nameText.rectTransform.localPosition = defaultTextPos;
			nameText.text = name;
		}

		public void SetNameTextColor(Color c)
		{
			nameText.color = c;
		}
		public void SetNameTextColor(bool isSelectable)
		{
			// Selectable entries use defaultColor and all others use warningColor.
			nameText.color = (isSelectable) ? defaultColor : warningColor;
		}
		
		/// <summary>
		/// Changes only the alpha of the name text and icon; their RGB values stay.
		/// </summary>
		public void SetAlpha(float a)
		{
			var c = nameText.color;
			var i = image.color;
			c.a = a;
			i.a = a;
			
			nameText.color = c;
			image.color = i;
		}
		
		public void SetTag(TagType tagType)
		{
			// The badge is shown, resized to its current sprite and the name is moved before the
			// type is checked, so the default branch returns with these already done.
			tagImage.gameObject.SetActive(true);
			tagImage.SetNativeSize();
			nameText.rectTransform.localPosition = tagTextPos;

			string tagStringID = string.Empty;
			switch (tagType)
			{
				case TagType.Cafe:
					tagText.gameObject.SetActive(true);
					tagStringID ="RecipeList_Header15";
					break;
				// New does not switch tagText on, so the label keeps whatever visibility it
				// already had.
				case TagType.New:
					tagStringID ="RecipeList_Header18";
                    break;
				case TagType.Repaired:
					tagText.gameObject.SetActive(true);
					tagStringID ="MainMenuRecipe_Tag01";
					break;
				case TagType.NotRepaired:
					tagText.gameObject.SetActive(true);
					tagStringID ="MainMenuRecipe_Tag02";
					break;
                default:
					return;
			}
			tagImage.sprite = tagSprites[(int)tagType];

			textReference.TextID = tagStringID;
			// The label is looked up through the serialized text reference after its TextID has
			// been replaced.
			var str = LocalizedTextRepository.Find(textReference);
			tagText.text = str;
		}
	}
}
