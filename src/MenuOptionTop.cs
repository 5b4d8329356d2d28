/*
 * Top level of the option menu, listing General, Graphics, Sound, Control, Keybind and License as
 * rows that carry only a localized name ID. UpdateInput is polled by the owner. It moves the
 * cursor by key, mouse hover or scroll bar click, and returns true when Decide or a select-button
 * click lands on a row without a value. Rows are built in enum order, so a row index equals its
 * Item value. Unlike the sound page, re-enabling keeps the cursor on the row that was last
 * selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuOptionTop : MenuOptionItemListVertical
    {
        public enum Item
        {
            General,
            Graphics,
            Sound,
            Control,
            Keybind,
            License,
            Num
        }

        List<OptionListItem.Model> itemModels;

        static void PlayOneShot(SEPlayer.Key key)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
        }

        public bool UpdateInput()
        {
            // Returns false before the rows are created, because there is no row to index yet.
            if (menuItems == null) return false;

            var item = menuItems[currentListIndex];

            // At most one input is handled per call. Cursor moves are checked before value changes
            // and before confirmation.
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
                // Left gives -1 and any other direction +1. The sound plays only when SetValue
                // returns true.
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

            // Passes the current index instead of 0, so the cursor stays where it was across a
            // disable and a later enable.
            SetStartIndex(currentListIndex, CreateArrayLength);
        }

        protected override void LoadMenuItem()
        {
            itemModels = new List<OptionListItem.Model>();

            // Item.Num is the count sentinel, so the loop visits every entry. Each case adds one
            // model, which makes the row index equal the enum value; for example, row 4 is
            // Keybind.
            var enumCount = (int)Item.Num;
            for (var i = 0; i < enumCount; i++)
            {
                var item = (Item)i;
                switch (item)
                {
                    case Item.General: itemModels.Add(CreateModelGeneral()); break;
                    case Item.Graphics: itemModels.Add(CreateModelGraphics()); break;
                    case Item.Sound: itemModels.Add(CreateModelSound()); break;
                    case Item.Control: itemModels.Add(CreateModelControl()); break;
                    case Item.Keybind: itemModels.Add(CreateModelKeybind()); break;
                    case Item.License: itemModels.Add(CreateModelLicense()); break;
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

        /// <summary>
        /// Each factory sets only a name, given as a text ID to be localized. None of them sets
        /// value texts or a change callback.
        /// </summary>
        OptionListItem.Model CreateModelGeneral()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_General";
            return model;
        }

        OptionListItem.Model CreateModelGraphics()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_GraphicsSettings";
            return model;
        }

        OptionListItem.Model CreateModelSound()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_Sound";
            return model;
        }

        OptionListItem.Model CreateModelControl()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_Control";
            return model;
        }

        OptionListItem.Model CreateModelKeybind()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_Keybind";
            return model;
        }

        OptionListItem.Model CreateModelLicense()
        {
            var model = new OptionListItem.Model();
            model.nameType = OptionListItem.Model.TextType.ID;
            model.nameText = "Option_License";
            return model;
        }
    }
}
