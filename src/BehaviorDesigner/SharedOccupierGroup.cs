/*
 * Wraps OccupierGroup in a serializable Behavior Designer shared variable; the explicit cast
 * builds a new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedOccupierGroup : SharedVariable<OccupierGroup>
    {
        public static explicit operator SharedOccupierGroup(OccupierGroup value) { SharedOccupierGroup sharedVar = new SharedOccupierGroup(); sharedVar.mValue = value; return sharedVar; }
    }
}
