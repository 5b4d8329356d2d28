/*
 * Conditional that maps the CustomerSpawner singleton's ExistCustomerOccupiableCafeSeat check onto
 * the tree: Success when it returns true, Failure otherwise, re-evaluated on each update.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription(" ")]
    public class ExistCustomerOccupiableCafeSeat : Conditional {

        public override TaskStatus OnUpdate() {            
            if ( SingletonMonoBehaviour<CustomerSpawner>.Instance.ExistCustomerOccupiableCafeSeat() ) {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
