/*
 * Four PlayMaker actions drive a Fungus Flowchart. ExecuteBlock starts a named block and
 * StopAllBlocks stops every block; both finish on entry. WaitBlockFinished and
 * WaitFlowchartFinished poll on every update and finish once the named block, or every block in
 * the flowchart, is no longer executing. The two waiting actions also check on entry, so an idle
 * target finishes without waiting for an update.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Fungus;


namespace BRIMELIN.PlaymakerIntegration.Fungus
{
    [ActionCategory("Fungus")]
    public class ExecuteBlock : FsmStateAction
    {
        [ObjectType(typeof(Flowchart))]
        public FsmObject flowchart;
        public FsmString blockName;

        public override void Reset()
        {
            flowchart = null;
            blockName = null;
        }

        public override void OnEnter()
        {
            // An empty block name or a missing flowchart makes the action finish without executing
            // anything.
            if (string.IsNullOrEmpty(blockName.Value))
            {
                Finish();
                return;
            }
            var fchart = (flowchart.Value as global::Fungus.Flowchart);
            if (fchart == null)
            {
                Finish();
                return;
            }
            fchart.ExecuteBlock(blockName.Value);
            Finish();
        }
    }


    [ActionCategory("Fungus")]
    public class StopAllBlocks : FsmStateAction
    {
        [ObjectType(typeof(Flowchart))]
        public FsmObject flowchart;

        public override void Reset()
        {
            flowchart = null;
        }

        public override void OnEnter()
        {
            // A missing flowchart is skipped, but the action still finishes.
            var fchart = (flowchart.Value as global::Fungus.Flowchart);
            if (fchart != null)
            {
                fchart.StopAllBlocks();
            }
            Finish();
        }
    }

    [ActionCategory("Fungus")]
    public class WaitBlockFinished : FsmStateAction
    {
        [ObjectType(typeof(Flowchart))]
        public FsmObject flowchart;
        public FsmString blockName;

        public override void Reset()
        {
            flowchart = null;
            blockName = null;
        }

        public override void OnEnter()
        {
            // Checking on entry lets the state end in the same frame when the block has already
            // stopped.
            if (!IsExecuting())
            {
                Finish();
                return;
            }
        }

        public override void OnUpdate()
        {
            if (!IsExecuting())
            {
                Finish();
                return;
            }
        }

        bool IsExecuting()
        {
            var fchart = (flowchart.Value as global::Fungus.Flowchart);
            // A block name that is not found counts as finished. The flowchart must be set, since
            // FindBlock is called on it directly.
            var block = fchart.FindBlock(blockName.Value);
            if (block == null)
            {
                return false;
            }
            return block.IsExecuting();
        }


    }

    [ActionCategory("Fungus")]
    public class WaitFlowchartFinished : FsmStateAction
    {
        [ObjectType(typeof(Flowchart))]
        public FsmObject flowchart;

        public override void Reset()
        {
            flowchart = null;
        }

        public override void OnEnter()
        {
            if (!IsExecuting())
            {
                Finish();
                return;
            }
        }

        public override void OnUpdate()
        {
            if (!IsExecuting())
            {
                Finish();
                return;
            }
        }

        bool IsExecuting()
        {
            var fchart = (flowchart.Value as global::Fungus.Flowchart);
            // True while any block of the flowchart is running; the flowchart must be set.
            return fchart.HasExecutingBlocks();
        }


    }
}
