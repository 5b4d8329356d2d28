/*
 * Saved references to the characters filling the player role and the helper role.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class CharacterRollDefinerSavedata : Savedata
    {
        public SavedataObjectReference playerCharacter;
        public SavedataObjectReference helperCharacter;
    }
}
