/*
 * Builds a column of Text blocks from a text resource and enables only the blocks near the visible
 * area. CreateContent reads the resource line by line and hands each finished block to
 * CreateTextContent, which makes the Text object and records it. ShowOnlyInCanvas only sees blocks
 * recorded before it is called. Start builds from the serialized path when one is set.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class TextScrollView : MonoBehaviour
    {
        [SerializeField] private RectTransform content;
        public RectTransform Content { get { return content; } }
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private string textPath = string.Empty;

        private List<Text> textComponents = new List<Text>();

        public void CreateContent(string textPath)
        {
            // If containts contents
            if (content.childCount > 0)
            { return; }

            UnityEngine.TextAsset textAsset = Resources.Load(textPath) as UnityEngine.TextAsset;
            using (StringReader reader = new StringReader(textAsset.text))
            {
                string line = null;
                int lastLenth = 0;
                StringBuilder builder = new StringBuilder();
                while ((line = reader.ReadLine()) != null)
                {
                    // A line joins the current block when it is empty and the previous line was
                    // empty, or both have text; any switch flushes the block. For A, B, blank, C
                    // this gives "A and B on two lines" and C, because one blank line leaves the
                    // builder empty. Two or more blank lines in a row build a spacer block of
                    // newlines.
                    bool isNormal = ((lastLenth == 0 && line.Length == 0) || (lastLenth > 0 && line.Length > 0));
                    if (isNormal)
                    {
                        builder.AppendLine();
                    }
                    else
                    {
                        if (builder.Length > 0)
                        {
                            CreateTextContent(builder.ToString());
                            builder.Length = 0;
                        }
                    }
                    builder.Append(line);
                    lastLenth = line.Length;
                }

                if (builder.Length > 0)
                {
                    CreateTextContent(builder.ToString());
                    builder.Length = 0;
                }
            }
        }

        public void ShowOnlyInCanvas(Vector2 canvasResolution)
        {
            for (int i = 0; i < textComponents.Count; i++)
            {
                Text text = textComponents[i];
                Vector3 position = text.transform.position;
                float height = text.rectTransform.sizeDelta.y;
                // The block stays enabled within one block height of 0 to canvasResolution.y: with
                // height 100 and a canvas 1080 tall, y from -100 to 1180 is shown.
                text.enabled = position.y + height >= 0f && position.y - height <= canvasResolution.y;
            }
        }

        private void Start()
        {
            if (string.IsNullOrEmpty(textPath) == false)
            {
                CreateContent(textPath);
            }
        }

        private void CreateTextContent(string text)
        {
            GameObject go = Instantiate(textPrefab, content);
            go.transform.localScale = Vector3.one;
            Text textComponent = go.GetComponent<Text>();
            textComponent.text = text;

            float width = content.sizeDelta.x;
            // Width follows content and height is the text's preferred height, so each block fits
            // its text.
            float height = textComponent.preferredHeight;
            textComponent.rectTransform.sizeDelta = new Vector2(width, height);
            textComponents.Add(textComponent);
        }
    }
}
