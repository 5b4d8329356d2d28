/*
 * Unlocks scale fragments in the ScalesFragmentsCondition from ItemConditionRepository: fragmentNo
 * 0 to 4 unlocks one fragment, and 5 unlocks all.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "PresentScalesFragment",
                 "鱗の欠片を受け取る fragmentNo(0-4) 5指定で全部")]
    public class PresentScalesFragment : Command
    {
        public IntegerData fragmentNo;

        public override void OnEnter()
        {
            ItemConditionRepository repository = SingletonMonoBehaviour<ItemConditionRepository>.Instance;

            ScalesFragmentsCondition condition = repository.GetScalesFragmentsCondition();

            // Any value other than 0 to 5 leaves the condition unchanged, and the command still
            // continues.
            if (fragmentNo.Value == 5)
            {
                condition.UnlockAllFragment();
            }
            else if (fragmentNo.Value >= 0 && fragmentNo.Value <= 4)
            {
                condition.SetFragment(fragmentNo.Value, true);
            }

            Continue();
        }


    }
}
