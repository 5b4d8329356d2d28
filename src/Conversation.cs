/*
 * The controller of a conversation prefab: the Fungus flowchart that holds its blocks and the text
 * table its lines come from. ConversationSequencer tells it when a talk starts and finishes; at the
 * start its text table is loaded and the daily-conversation candidates of the last talk are
 * dropped.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class Conversation : MonoBehaviour
	{
		public Fungus.Flowchart conversationFlow;

		/// <summary>
		/// Text table of the lines (TextPath); the Say commands give the IDs.
		/// </summary>
		public LocalizedTextReference localizedText;

		public Fungus.Block FindFlowBlock(string blockName)
		{
			if (this.conversationFlow == null || string.IsNullOrEmpty(blockName))
			{
				return null;
			}
			return this.conversationFlow.FindBlock(blockName);
		}

		public bool ExistFlowBlock(string blockName)
		{
			return this.FindFlowBlock(blockName) != null;
		}

		public void OnStartConversation()
		{
			if (this.localizedText != null && this.localizedText.TextPath != null)
			{
				LocalizedTextRepository.Add(this.localizedText.TextPath.Path);
			}
			this.ClearSelector();
		}

		public void OnFinishedConversation()
		{
			this.ClearSelector();
		}

		private void ClearSelector()
		{
			var selector = this.GetComponentInChildren<ConversationSelector>(true);
			if (selector != null)
			{
				selector.Clear();
			}
		}
	}
}
