/*
 * Saved count of collected scale fragments.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class ScalesFragmentsConditionSavedata : Savedata
    {
        public int fragments;
    }
}
