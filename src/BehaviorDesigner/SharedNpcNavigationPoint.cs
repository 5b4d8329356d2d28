/*
 * Wraps NpcNavigationPoint in a serializable Behavior Designer shared variable; the explicit cast
 * builds a new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNavigationPoint : SharedVariable<NpcNavigationPoint>
    {
        public static explicit operator SharedNpcNavigationPoint(NpcNavigationPoint value) { SharedNpcNavigationPoint sharedVar = new SharedNpcNavigationPoint(); sharedVar.mValue = value; return sharedVar; }
    }
}
