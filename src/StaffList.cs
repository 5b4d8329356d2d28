/*
 * Asset menu entry for an importable list of Staff assets.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/StaffList")]
    public class StaffList : ImportableObjectList<Staff> { }
}
