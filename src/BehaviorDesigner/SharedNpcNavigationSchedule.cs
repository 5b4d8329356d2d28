/*
 * Wraps NpcNavigationSchedule in a serializable Behavior Designer shared variable; the explicit
 * cast builds a new wrapper holding the given value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNavigationSchedule : SharedVariable<NpcNavigationSchedule>
    {
        public static explicit operator SharedNpcNavigationSchedule(NpcNavigationSchedule value) { SharedNpcNavigationSchedule sharedVar = new SharedNpcNavigationSchedule(); sharedVar.mValue = value; return sharedVar; }
    }
}
