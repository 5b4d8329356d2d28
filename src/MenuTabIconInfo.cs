/*
 * Serializable settings for one category tab: two sprites, an ID, and the colours for its selected
 * and non-selected states.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    [Serializable]
    public class MenuTabIconInfo
    {
        public Sprite fixedIcon;
        public Sprite typeIcon;
        public string description = string.Empty;
        public string id = string.Empty;
        public Color selected = Color.white;
        public Color nonSelected = Color.white;
    }
}
