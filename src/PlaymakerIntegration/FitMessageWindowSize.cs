/*
 * PlayMaker action that shrinks a message window to fit its UguiNovelText and never enlarges it.
 * The negated text sizeDelta gives the padding, and adding the preferred text size gives the
 * fitted size. Each axis is applied only if it is smaller than the current size.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("FitMessageWindowSize")]
    public class FitMessageWindowSize : FsmStateAction
	{
        [RequiredField]
        [ObjectType(typeof(Utage.UguiNovelText))]
        public FsmObject text;
        public FsmGameObject messageWindow;
        
        public override void Reset()
		{
		}

		public override void OnEnter()
		{
        }

		public override void OnUpdate()
		{
            var t = text.Value as Utage.UguiNovelText;
            var sizeDelta = t.rectTransform.sizeDelta;
            // Example: a text sizeDelta.x of -40 with a preferredWidth of 300 gives 340. A window
            // 500 wide shrinks to 340; one 300 wide is left unchanged.
            float xFrame = sizeDelta.x*-1f;
            float yFrame = sizeDelta.y*-1f;


            float xSize = t.preferredWidth;
            float ySize = t.preferredHeight;

            var rect = messageWindow.Value.transform as RectTransform;
            var wsizeDelta = rect.sizeDelta;

            if (xFrame + xSize < wsizeDelta.x) {
                wsizeDelta.x = xFrame + xSize;
            }
            if (yFrame + ySize < wsizeDelta.y) {
                wsizeDelta.y = yFrame + ySize;
            }


            rect.sizeDelta = wsizeDelta;
            Finish();
		}
	}
}
