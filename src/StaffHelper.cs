/*
 * Staff asset variant whose conversation blocks depend on the helper character set in
 * CharacterRollDefiner. The inherited fields are used when IsHelperGirl is true, and the
 * Boy-suffixed fields otherwise. Both overrides read the flag at call time, so a change applies
 * from the next lookup.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/StaffHelper")]
    public class StaffHelper : Staff
    {
        public string goodOperationConversationBoy;     // 調理良 会話ブロック
        public string badOperationConversationBoy;      // 調理失 会話ブロック
        public string troubleConversationBoy;           // トラブル発生会話ブロック

        public override string GetOperationEvaluateConversationBlock(bool good)
        {
            if (SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsHelperGirl)
            {
                return good ? goodOperationConversation : badOperationConversation;
            }
            return good ? goodOperationConversationBoy : badOperationConversationBoy;
        }

        public override string GetTroubleConversation()
        {
            if (SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsHelperGirl)
            {
                return troubleConversation;
            }
            return troubleConversationBoy;
        }
    }
}
