/*
 * Copies the color, or only the alpha, of this object's Image onto every Image and Text on this
 * object and its descendants, once per frame. The targets are gathered once in Start; CheckAddList
 * gathers them again after the hierarchy changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class SyncImageColor : MonoBehaviour
	{
		[SerializeField]
		private bool isAlphaOnly = true;
		private Image myImage = null;
		private List<Image> images = new List<Image>();
		private List<Text> texts = new List<Text>();

		private void Sync()
		{
			foreach(Image item in images)
			{
				if (isAlphaOnly)
				{
					Color c = item.color;
					Color p = myImage.color;
					c.a = p.a;
					item.color = c;
				}
				else
				{
					item.color = myImage.color;
				}
			}

			foreach(Text item in texts)
			{
				if (isAlphaOnly)
				{
					Color c = item.color;
					c.a = myImage.color.a;
					item.color = c;
				}
				else
				{
					item.color = myImage.color;
				}
			}
		}

		private void AddList(Transform t)
		{
			Image image = t.GetComponent<Image>();

			if (image != null)
			{
				// This object's own Image is in the list too, so Sync copies its color onto
				// itself.
				images.Add(image);
			}

			Text text = t.GetComponent<Text>();

			if (text != null)
			{
				texts.Add(text);
			}

			// Recurses through the whole subtree, not just direct children.
			foreach (Transform child in t)
			{
				AddList(child);
			}
		}

		public void CheckAddList()
		{
			// Clearing first stops targets from being added twice.
			images.Clear();
			texts.Clear();

			AddList(transform);
		}

		// Use this for initialization
		void Start()
		{
			myImage = GetComponent<Image>();

			AddList(transform);

			Sync();
		}

		// Update is called once per frame
		void Update()
		{
			Sync();
		}
	}
}
