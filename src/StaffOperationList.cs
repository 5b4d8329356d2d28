/*
 * Asset menu entry for an importable list of StaffOperation assets.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/StaffOperationList")]
    public class StaffOperationList : ImportableObjectList<StaffOperation> { }
}
