/*
 * Action that calls FindVacantOccupier on the shared OccupierGroup and writes the returned
 * occupier's GameObject into resultObject. When the group returns none, it logs an error and
 * fails, leaving resultObject unchanged.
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
    [TaskDescription("何処も占領していない占領者を取得する")]
    public class FindVacantOccpier : Action {
        

        public SharedGameObject resultObject;
        public SharedOccupierGroup group;

        public override TaskStatus OnUpdate() {

            var occupier = group.Value.FindVacantOccupier();
            if ( occupier == null ) {
                Debug.LogError("FindVacantOccpier not find");
                return TaskStatus.Failure;
            }
            resultObject.Value = occupier.gameObject;

            return TaskStatus.Success;
        }
    }

}
