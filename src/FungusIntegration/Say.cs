/*
 * A spoken line of a conversation. The text is looked up by textID in the running conversation's
 * text table and shown in the default message window with the speaker's name; the command
 * continues once the window reports the message finished.
 */
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	[CommandInfo("BRIMELIN", "Say", "ローカライズテキストIDで台詞を表示する")]
	public class Say : Fungus.Say
	{
		public string textID;

		public override void OnEnter()
		{
			var sequencer = SingletonMonoBehaviour<ConversationSequencer>.Instance;
			var conversation = sequencer.GetConversation();
			var speaker = sequencer.GetSpeakerObject();

			string text = this.textID;
			if (conversation != null && conversation.localizedText != null)
			{
				text = LocalizedTextRepository.Find(new LocalizedTextReference(conversation.localizedText.TextPath, this.textID));
			}

			string speakerName = string.Empty;
			var actor = (speaker != null) ? speaker.GetComponent<ConversationActor>() : null;
			if (actor != null && actor.character != null)
			{
				// the helper entity (story actor) speaks under the helper's name
				speakerName = SingletonMonoBehaviour<ConversationParameter>.Instance.GetSpeakerName(actor.character);
			}

			var window = SingletonMonoBehaviour<MessageWindowManager>.Instance.Find(null);
			window.StartMessage(speaker, speakerName, text);
			this.StartCoroutine(this.WaitMessage(window));
		}

		private IEnumerator WaitMessage(MessageWindow window)
		{
			while (!window.Finished)
			{
				yield return null;
			}
			this.Continue();
		}
	}
}
