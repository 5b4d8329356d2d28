/*
 * Wraps NpcNotify in a serializable Behavior Designer shared variable; the explicit cast builds a
 * new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcNotify : SharedVariable<NpcNotify>
    {
        public static explicit operator SharedNpcNotify(NpcNotify value) { SharedNpcNotify sharedVar = new SharedNpcNotify(); sharedVar.mValue = value; return sharedVar; }
    }
}
