/*
 * PlayMaker action that turns on automatic lip sync on the first EventSceneAnimationChanger found
 * in the speaker or its children. It finishes after one update and changes nothing when the
 * speaker is unset or has no such component.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("口パク開始")]
    public class StartLipSync : FsmStateAction
    {
        public FsmGameObject speaker;
        public override void Reset()
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnUpdate()
        {
            if (speaker.Value == null)
            {
                Finish();
                return;
            }
            var e = speaker.Value.GetComponentInChildren<BRIMELIN.EventSceneAnimationChanger>();
            if (e == null)
            {
                Finish();
                return;
            }
            e.IsAutoLipSync = true;
            Finish();
        }
    }
}
