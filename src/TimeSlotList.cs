/*
 * An editor-creatable list asset of TimeSlot entries, with all of its behaviour inherited.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/TimeSlotList")]
    public class TimeSlotList : ImportableObjectList<TimeSlot>
    {

    }
}
