/*
 * Wraps NpcNavigationArea in a serializable Behavior Designer shared variable; the explicit cast
 * builds a new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNavigationArea : SharedVariable<NpcNavigationArea>
    {
        public static explicit operator SharedNpcNavigationArea(NpcNavigationArea value) { SharedNpcNavigationArea sharedVar = new SharedNpcNavigationArea(); sharedVar.mValue = value; return sharedVar; }
    }
}
