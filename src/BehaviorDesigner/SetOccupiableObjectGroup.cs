/*
 * Action that copies the group shared variable's value into targetVariable through SetValue and
 * always succeeds; a null group is copied as null, which clears the target.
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
    [TaskDescription("占領グループを設定する。")]
    public class SetOccupiableObjectGroup : Action {
        public SharedNpcNavigationGroup group;
        public SharedNpcNavigationGroup targetVariable;

        public override TaskStatus OnUpdate() {

            targetVariable.SetValue(group.Value);

            return TaskStatus.Success;
        }
    }

}
