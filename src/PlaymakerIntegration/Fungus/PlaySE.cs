/*
 * PlayMaker action that plays fileName once on the chosen SEPlayer channel and then finishes. kNum
 * is treated as no channel, and nothing is played.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN.PlaymakerIntegration.Fungus
{

    [ActionCategory("BRIMELIN")]
    public class PlaySE : FsmStateAction
    {
        public string fileName;
        public SEPlayer.Channel channel = SEPlayer.Channel.kEvent01;

        public override void OnEnter()
        {

            if (channel == SEPlayer.Channel.kNum)
            {
                Finish();
                return;
            }
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(channel, fileName);
            Finish();
        }
    }

}
