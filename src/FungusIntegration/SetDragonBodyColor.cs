/*
 * Sets the dragon's body colour from a primary-colour choice. Each enum value is mapped to a fixed
 * colour index, and that index is copied into the start and next colours so all three agree. In
 * gallery mode the command changes nothing and only continues.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Dragon",
                 "SetDragonBodyColor",
                 "ドラゴンの体色を設定する")]
    public class SetDragonBodyColor : Command
    {
        public DragonStatus.BodyPrimaryColor bodyColor;

        public override void OnEnter()
        {
            // Gallery mode returns before DragonStatus is touched, and it still calls Continue so
            // the block does not stall.
            if (SingletonMonoBehaviour<GallerySceneManager>.Instance.IsGalleryMode)
            {
                Continue();
                return;
            }

            DragonStatus dragonStatus = DragonStatus.Instance;

            switch (bodyColor)
            {
                case DragonStatus.BodyPrimaryColor.Red:
                    dragonStatus.CurrentBodyColor = 0;
                    break;
                case DragonStatus.BodyPrimaryColor.Green:
                    dragonStatus.CurrentBodyColor = 11;
                    break;
                case DragonStatus.BodyPrimaryColor.Blue:
                    dragonStatus.CurrentBodyColor = 6;
                    break;
                case DragonStatus.BodyPrimaryColor.Black:
                    dragonStatus.CurrentBodyColor = 18;
                    break;
                case DragonStatus.BodyPrimaryColor.White:
                    dragonStatus.CurrentBodyColor = 19;
                    break;
                // An enum value outside the five cases keeps the existing current colour, and that
                // colour is still copied to start and next below.
                default:
                    break;
            }

            dragonStatus.StartBodyColor = dragonStatus.CurrentBodyColor;
            dragonStatus.NextBodyColor = dragonStatus.CurrentBodyColor;

            Continue();
        }
    }
}
