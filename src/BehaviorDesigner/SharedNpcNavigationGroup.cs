/*
 * Wraps NpcNavigationGroup in a serializable Behavior Designer shared variable; the explicit cast
 * builds a new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNavigationGroup : SharedVariable<NpcNavigationGroup>
    {
        public static explicit operator SharedNpcNavigationGroup(NpcNavigationGroup value) { SharedNpcNavigationGroup sharedVar = new SharedNpcNavigationGroup(); sharedVar.mValue = value; return sharedVar; }
    }
}
