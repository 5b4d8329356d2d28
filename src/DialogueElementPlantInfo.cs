/*
 * Dialogue element carrying the PlantCondition that DialoguePopupPlantInfo displays and updates.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class DialogueElementPlantInfo : DialogueElement
    {
        public PlantCondition condition;
    }
}
