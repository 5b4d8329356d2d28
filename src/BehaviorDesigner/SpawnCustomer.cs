/*
 * Action that spawns a customer through the CustomerSpawner singleton, passing it the pool, the
 * shared character, the spawn point, the behavior tree name and the starting state. It fails when
 * no character is set or the spawner returns no object. Otherwise it stores the spawned GameObject
 * in result.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("")]
    public class SpawnCustomer : Action {
        public SharedCharacter customerCharacter;
        public SharedNpcNavigationPoint spawnPoint;
        public SharedString behaviorTreeName;
        public SharedNpcState state;
        public NpcPool pool;

        public SharedGameObject result;
    
        public override TaskStatus OnUpdate() {

            Character character = customerCharacter.Value;
            if (character == null) { return TaskStatus.Failure; }
            GameObject customerObject = SingletonMonoBehaviour<CustomerSpawner>.Instance.SpawnCustomer(pool, character, spawnPoint.Value, behaviorTreeName.Value, state.Value);
            if (customerObject == null) { return TaskStatus.Failure; }

            result.SetValue(customerObject);    
            return TaskStatus.Success;
        }

        /// <summary>
        /// Reset drops the result shared-variable reference itself, not only the value it holds.
        /// </summary>
        public override void OnReset() {
            result = null;
        }
    }
}
