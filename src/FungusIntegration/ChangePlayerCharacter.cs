/*
 * Switches the player character through the CharacterRollDefiner singleton, then restarts the café
 * morning through SceneSequencer, and only after both calls continues the Fungus block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "ChangePlayer",
                 "男の子と女の子を切り替える(朝にリセット)")]
    public class ChangePlayerCharacter : Command
    {
        public override void OnEnter()
        {
            CharacterRollDefiner characterRollDefiner = CharacterRollDefiner.Instance;

            characterRollDefiner.ChangePlayer();

            SceneSequencer sceneSequencer = SceneSequencer.Instance;

            sceneSequencer.StartCafeMorning();

            Continue();
        }
    }
}
