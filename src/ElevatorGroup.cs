/*
 * Returns the FieldActionElevator components under this group, collected on first access and
 * cached, so elevators added under it later are not picked up.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class ElevatorGroup : MonoBehaviour
    {
        private FieldActionElevator[] elevators;

        /// <summary>
        /// 所属するエレベーター.
        /// </summary>
        public FieldActionElevator[] Elevators {
            get {
                if ( elevators == null ){
                    elevators = GetComponentsInChildren<FieldActionElevator>();
                }
                return elevators;
            }
        }
    }
}
