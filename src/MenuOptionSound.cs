/*
 * Volume option page that builds slider rows for BGM and SE volume, each with eleven steps
 * labelled 0 to 10. The rows read their starting step from OptionInfo and write each change back
 * to it. UpdateInput is polled by the owner. It moves the cursor by key, mouse hover or scroll bar
 * click, steps the current slider with horizontal input, and returns true only when Decide or a
 * select-button click lands on a row without a value. Volumes are stored as floats from 0 to 1 and
 * are converted to and from step indices here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuOptionSound : MenuOptionItemListVertical
    {
        public enum Item
        {
            BGM,
            SE,
            Voice,
            Num
        }

        /// <summary>
        /// Labels for the volume steps. The array length also sets the step count used by both
        /// conversion methods: 11 labels give steps 0 to 10.
        /// </summary>
        static readonly string[] volumeTexts = new string[]
        {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"
        };

        List<OptionListItem.Model> itemModels;

        static void PlayOneShot(SEPlayer.Key key)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
        }

        /// <summary>
        /// Handles at most one input per call. Cursor moves come first, so horizontal input changes
        /// a value only when no vertical, hover or scroll bar move happened this frame.
        /// </summary>
        public bool UpdateInput()
        {
            var item = menuItems[currentListIndex];
            if (InputHelper.Vertical.PressedInterval())
            {
                if (UpdateListVertical())
                {
                    PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (UpdateMouseOverlapCursorIndex(false))
            {
                PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
            }
            else if (UpdateScrollBarClick())
            {
                PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
            }
            else if (item.HasValue && InputHelper.Horizontal.PressedInterval())
            {
                // Left gives -1 and any other direction +1. The cursor sound plays only when
                // SetValue returns true.
                var sign = InputHelper.Horizontal.Current < 0f ? -1 : +1;
                if (item.SetValue(item.ValueIndex + sign))
                {
                    PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (!item.HasValue)
            {
                if (InputHelper.GetButtonDown(InputAlias.Decide) || MouseClickOnSelectButton())
                {
                    return true;
                }
            }

            return false;
        }

        void Start()
        {
            Initialize();
        }

        void OnEnable()
        {
            if (menuItems.IsNullOrEmpty()) return;

            // Each enable puts the cursor back on the first row.
            SetStartIndex(0, CreateArrayLength);
        }

        protected override void LoadMenuItem()
        {
            itemModels = new List<OptionListItem.Model>();

            var enumCount = (int)Item.Num;
            for (var i = 0; i < enumCount; i++)
            {
                var item = (Item)i;
                switch (item)
                {
                    // Rows are built only for the cases handled here, so the row count comes from
                    // itemModels and not from Item.Num.
                    case Item.BGM: itemModels.Add(CreateModelBGM()); break;
                    case Item.SE: itemModels.Add(CreateModelSE()); break;
                }
            }

            CreateArrayLength = itemModels.Count;
        }

        protected override void CreateMenuItemObject()
        {
            base.CreateMenuItemObject();

            for (var i = 0; i < itemModels.Count; i++)
            {
                var itemModel = itemModels[i];
                // Odd rows get a flipped base frame, so the frame alternates from row to row.
                itemModel.isFlipBaseFrame = (i % 2) == 1;
                menuItems[i].Initialize(itemModel);
            }
        }

        float IndexToVolume(int volumeIndex)
        {
            // Divides the index by the last index, so index 7 gives 7 / 10 = 0.7. The clamp keeps
            // indices outside 0 to 10 inside the range 0 to 1.
            var volume = ((float)volumeIndex) / (volumeTexts.Length - 1);
            return Mathf.Clamp(volume, 0f, 1f);
        }

        int VolumeToIndex(float volume)
        {
            // Truncates instead of rounding. For example, 0.75 gives 7.5, which becomes step 7.
            // The result is clamped to 0 to 10, so volumes above 1 map to step 10.
            var volumeIndex = (int)(volume * (volumeTexts.Length - 1));
            return Mathf.Clamp(volumeIndex, 0, volumeTexts.Length - 1);
        }

        OptionListItem.Model CreateModelBGM()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_BGM";
            model.valueType = OptionListItem.Model.TextType.Plain;
            model.valueTexts = volumeTexts;
            model.initialValueIndex = VolumeToIndex(SingletonMonoBehaviour<OptionInfo>.Instance.BGMVolume);
            model.slider = true;
            // Each slider change writes the new volume straight to OptionInfo. For example, index
            // 4 stores 0.4.
            model.onValueChanged = delegate(int index)
            {
                SingletonMonoBehaviour<OptionInfo>.Instance.SetBGMVolume(IndexToVolume(index));
            };
            return model;
        }

        OptionListItem.Model CreateModelSE()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_SE";
            model.valueType = OptionListItem.Model.TextType.Plain;
            model.valueTexts = volumeTexts;
            model.initialValueIndex = VolumeToIndex(SingletonMonoBehaviour<OptionInfo>.Instance.SEVolume);
            model.slider = true;
            model.onValueChanged = delegate(int index)
            {
                SingletonMonoBehaviour<OptionInfo>.Instance.SetSEVolume(IndexToVolume(index));
            };
            return model;
        }
    }
}
