/*
 * PlayMaker action that, on its first update, asks the SceneSequencer singleton to change scenes
 * with the assigned SceneList, then finishes whether or not the change was started.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("")]
    public class StartChangeScene : FsmStateAction
    {
        [RequiredField]
        [ObjectType(typeof(SceneList))]
        public FsmObject sceneList;

        public override void Reset ()
        {
        }

        public override void OnEnter ()
        {
        }

        public override void OnUpdate ()
        {
            // The as cast gives null when the object is unset or not a SceneList, which skips the
            // scene change instead of throwing.
            var sl = sceneList.Value as SceneList;
            if (sl != null)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene (sl);
            }
            
            Finish();
        }
    }

}
