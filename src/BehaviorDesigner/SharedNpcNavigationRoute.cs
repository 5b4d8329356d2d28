/*
 * Wraps NpcNavigationRoute in a serializable Behavior Designer shared variable; the explicit cast
 * builds a new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNavigationRoute : SharedVariable<NpcNavigationRoute>
    {
        public static explicit operator SharedNpcNavigationRoute(NpcNavigationRoute value) { SharedNpcNavigationRoute sharedVar = new SharedNpcNavigationRoute(); sharedVar.mValue = value; return sharedVar; }
    }
}
