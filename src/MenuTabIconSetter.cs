/*
 * Builds a horizontal row of category tab icons from iconsData and shows which one is current.
 * Awake creates one prefab instance per entry and registers each with a mouse-overlap selector
 * under its index. It spaces the icons evenly around the parent's origin, then paints all as
 * non-selected except currentIndex. Subclasses repaint through InitAllIcons and SetInfo and place
 * the header text above the chosen icon with SetHeaderText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuTabIconSetter : MonoBehaviour
    {
        [SerializeField]
        private float interval = 64f;

        [SerializeField]
        private Transform parent;

        [SerializeField]
        private Text headerText;

        [SerializeField]
        private Transform headerParent;

        [SerializeField]
        private GameObject iconPrefab;

        [SerializeField]
        protected MenuTabIconInfoList iconsData;

        /// <summary>
        /// Starts at 0, so Awake highlights the first tab.
        /// </summary>
        protected int currentIndex;

        protected Image[] images;

        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;
        private int mouseOverlapMenuCursorIndex = -1;

        /// <summary>
        /// Forwards the selector's click index, whose numbering follows the order the icons were
        /// created in.
        /// </summary>
        public int GetClickCategory()
        {
            return this.mouseOverlapMenuCursorSelector.GetClickIndex();
        }

        public int CurrentIndex
        {
            get { return this.currentIndex; }
        }

        public void SetIconFromID(string id, string text)
        {
            int index = GetCategoryIndex(id);
            InitAllIcons(false, false);
            MenuTabIconInfo[] info = this.iconsData.IconsInfo;
            MenuTabIconInfo icon = info[index];
            SetInfo(index, icon.typeIcon, icon.selected);
            currentIndex = index;
            SetHeaderText(index, text);
        }

        protected int GetCategoryIndex(string id)
        {
            return this.iconsData.GetIconIndex(id);
        }

        /// <summary>
        /// isFixedSprite picks fixedIcon instead of typeIcon, and isSelectedColor picks the
        /// selected colour, for every tab alike; callers then repaint the chosen tab.
        /// </summary>
        protected void InitAllIcons(bool isFixedSprite, bool isSelectedColor)
        {
            MenuTabIconInfo[] infoList = this.iconsData.IconsInfo;
            for (int i = 0; i < infoList.Length; i++)
            {
                MenuTabIconInfo info = infoList[i];
                Sprite sprite = isFixedSprite == false ?
                    info.typeIcon : info.fixedIcon;
                Color color = isSelectedColor == false ?
                    info.nonSelected : info.selected;

                SetInfo(i, sprite, color);
            }
        }

        protected virtual void Awake()
        {
            MenuTabIconInfo[] infoList = this.iconsData.IconsInfo;
            int length = infoList.Length;
            this.CreateIcons(length);
            this.InitAllIcons(false, false);
            MenuTabIconInfo icon = infoList[this.currentIndex];
            SetInfo(this.currentIndex, icon.typeIcon, icon.selected);
        }

        /// <summary>
        /// Indexes at or past the number of created images are ignored; SetNativeSize resizes the
        /// image to the new sprite.
        /// </summary>
        protected void SetInfo(int index, Sprite sprite, Color color)
        {
            if (index >= this.images.Length)
            {
                return;
            }

            this.images[index].sprite = sprite;
            this.images[index].color = color;
            this.images[index].SetNativeSize();
        }

        /// <summary>
        /// Only x is copied from the icon, so the header keeps its own height; the optional
        /// headerParent is moved to the same x.
        /// </summary>
        protected void SetHeaderText(int index, string text)
        {
            this.headerText.text = text;

            Vector3 iconOffset = this.images[index].rectTransform.localPosition;
            Vector3 textOffset = this.headerText.rectTransform.localPosition;
            textOffset.x = iconOffset.x;
            this.headerText.rectTransform.localPosition = textOffset;

            if (this.headerParent)
            {
                Vector3 headerOffset = this.headerParent.localPosition;
                headerOffset.x = textOffset.x;
                this.headerParent.localPosition = headerOffset;
            }
        }

        private void CreateIcons(int iconCount)
        {
            if (iconCount <= 0)
            {
                return;
            }

            this.mouseOverlapMenuCursorSelector =
                new MouseOverlapMenuCursorSelector();
            this.mouseOverlapMenuCursorSelector.Resize(iconCount);

            // images and the selector share indexes, so icon i answers clicks as index i.
            this.images = new Image[iconCount];

            // Without an assigned parent, the icons are created under this object.
            if (parent == null)
            {
                parent = transform;
            }

            for (int i = 0; i < iconCount; i++)
            {
                GameObject obj = Instantiate(iconPrefab, parent, false);
                images[i] = obj.GetComponent<Image>();
                MouseOverlapMenu mouseOverlapMenu =
                    obj.AddComponent<MouseOverlapMenu>();
                this.mouseOverlapMenuCursorSelector.Add(mouseOverlapMenu, i);
            }

            this.AlignmentIcons();
        }

        private void AlignmentIcons()
        {
            if (this.images.Length <= 0)
            {
                return;
            }

            int length = this.images.Length;
            // Centres the row on x = 0: with interval 64 and 5 icons the offset is -32 * 4 = -128,
            // giving x = -128, -64, 0, 64, 128.
            float offset = -(this.interval / 2) * (length - 1);

            for (int i = 0; i < length; i++)
            {
                Vector3 pos = this.images[i].rectTransform.localPosition;
                pos.x = offset + i * this.interval;
                this.images[i].rectTransform.localPosition = pos;
            }
        }
    }
}
