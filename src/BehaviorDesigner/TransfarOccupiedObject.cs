/*
 * Action that hands the point held by one Occupier over to another. It captures the
 * from-occupier's point, releases it through OccupyService, then has the to-occupier try to occupy
 * that same point. Either side falls back to the agent itself when its shared object holds null.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using System.Linq.Expressions;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("使用者を変更する")]
    public class TransfarOccupiedObject : Action {
        public SharedGameObject from;
        public SharedGameObject to;
   
        /// <summary>
        /// Returns the Occupier on target's object, or on self when target holds null; the result
        /// is null when that object has no Occupier.
        /// </summary>
        static Occupier GetOccupier(GameObject self, SharedGameObject target) {
            Occupier occupier = null;
            if ( target.Value != null ) {
                occupier = target.Value.GetComponent<Occupier>();
            } else {
                occupier = self.GetComponent<Occupier>();
            }

            return occupier;
        }

        public override TaskStatus OnUpdate()
        {
            Occupier fromOccupier = GetOccupier(gameObject, from);
            Occupier toOccupier = GetOccupier(gameObject, to);


            if ( fromOccupier == null ) { return TaskStatus.Failure; }
            if ( toOccupier == null ) { return TaskStatus.Failure; }
            // If both fields are null, both resolve to the agent, so this check rejects a transfer
            // from an occupier to itself.
            if ( fromOccupier == toOccupier ) { return TaskStatus.Failure; }

            if ( fromOccupier.Occupied == false ) { 
                Debug.LogWarning("not opccupied. " + fromOccupier.name);
                return TaskStatus.Failure;
            }
            // Captured before Unoccupy so the point is still known after the release and can be
            // handed to the new occupier.
            NpcNavigationPoint targetPoint = fromOccupier.occupiablePoint;
            OccupyService.Unoccupy(fromOccupier);
            OccupyService.TryOccupy(toOccupier, targetPoint);

            return TaskStatus.Success;
        }
    }
}
