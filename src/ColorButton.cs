/*
 * A menu button drawn as an image and a label whose colours show its state: selected, not
 * selected, or not usable. Menus move the selection themselves and call Select on every button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class ColorButton : MonoBehaviour
	{
		[SerializeField]
		private Image image;

		[SerializeField]
		private Text text;

		[SerializeField]
		private Color selectedColor = Color.white;

		[SerializeField]
		private Color normalColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);

		[SerializeField]
		private Color disabledColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

		private bool isSelected;
		private bool isInteractable = true;
		private bool interactableColor = true;

		public RectTransform RectTransform
		{
			get { return this.transform as RectTransform; }
		}

		public bool IsInteractable
		{
			get { return this.isInteractable; }
		}

		public void Select(bool selected)
		{
			this.isSelected = selected;
			this.UpdateColor();
		}

		public void SetText(string message)
		{
			if (this.text == null)
			{
				this.text = this.GetComponentInChildren<Text>();
			}
			if (this.text != null)
			{
				this.text.text = message;
			}
		}

		/// <summary>
		/// Whether the button can be chosen; a button that cannot is drawn in the disabled colour.
		/// </summary>
		public void SetInteractable(bool interactable)
		{
			this.isInteractable = interactable;
			this.interactableColor = interactable;
			this.UpdateColor();
		}

		/// <summary>
		/// Draws the button as usable or not without changing whether it can be chosen.
		/// </summary>
		public void SetInteractableColor(bool interactable)
		{
			this.interactableColor = interactable;
			this.UpdateColor();
		}

		private void UpdateColor()
		{
			if (this.image == null)
			{
				this.image = this.GetComponent<Image>();
			}
			Color color = !this.interactableColor ? this.disabledColor : (this.isSelected ? this.selectedColor : this.normalColor);
			if (this.image != null)
			{
				this.image.color = color;
			}
		}
	}
}
