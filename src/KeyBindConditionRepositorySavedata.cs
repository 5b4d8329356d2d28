/*
 * Saved key bindings: one binding dictionary for each gamepad plus one for keyboard and mouse,
 * along with KeybindPair, an action-to-key string pair with value equality.
 * OptionInfoSavedata.Equals compares these containers entry by entry.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class KeyBindConditionRepositorySavedata : Savedata
    {
        public List<KeybindDictionarySavedata> gamePads;
        public KeybindDictionarySavedata keyboardAndMouse;
    }

    [System.Serializable]
    public class KeybindPair
    {
        public string action;

        public string key;

        /// <summary>
        /// Equal only when the other object has exactly the same runtime type and both strings
        /// match; string != compares by value, and two nulls count as equal.
        /// </summary>
        public override bool Equals(object otherObj)
        {
            if (otherObj == null || GetType() != otherObj.GetType())
            {
                return false;
            }

            var otherSaveData = (KeybindPair)otherObj;

            if (otherSaveData.action != action)
            {
                return false;
            }

            if (otherSaveData.key != key)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes on action alone, which fits Equals because equal pairs share their action; a null
        /// action throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return action.GetHashCode();
        }
    }
}
