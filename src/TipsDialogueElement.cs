/*
 * Dialogue element that adds the help text ID MenuTipsDialog reads.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class TipsDialogueElement : DialogueElement
    {
        public string helpID = string.Empty;
    }
}
