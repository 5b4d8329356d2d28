/*
 * Wraps NpcState in a serializable Behavior Designer shared variable; the explicit cast builds a
 * new wrapper holding the value.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedNpcState : SharedVariable<NpcState>
    {
        public static explicit operator SharedNpcState(NpcState value) { SharedNpcState sharedVar = new SharedNpcState(); sharedVar.mValue = value; return sharedVar; }
    }
}
