// Stand-in for the Fungus asset (commands): a Command is a component that its Block runs with OnEnter and
// that hands control back with Continue; plus the CommandInfo attribute and the Say command.
using System;
using UnityEngine;

namespace Fungus
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CommandInfoAttribute : Attribute
	{
		public string Category;
		public string CommandName;
		public string HelpText;
		public int Priority;

		public CommandInfoAttribute(string category, string commandName, string helpText, int priority = 0)
		{
			Category = category;
			CommandName = commandName;
			HelpText = helpText;
			Priority = priority;
		}
	}

	public abstract class Command : MonoBehaviour
	{
		public int itemId = -1;
		public int indentLevel;
		[NonSerialized]
		public Block parentBlock;
		[NonSerialized]
		public int commandIndex;
		[NonSerialized]
		public bool isExecuting;

		public Block ParentBlock
		{
			get { return parentBlock; }
			set { parentBlock = value; }
		}

		public bool IsExecuting
		{
			get { return isExecuting; }
		}

		public virtual Flowchart GetFlowchart()
		{
			if (parentBlock != null)
			{
				return parentBlock.GetFlowchart();
			}
			return GetComponent<Flowchart>();
		}

		// Called by the block when this command's turn comes; a command calls Continue when it is done.
		public virtual void OnEnter()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void OnStopExecuting()
		{
		}

		public virtual void OnReset()
		{
		}

		public virtual void Continue()
		{
			Continue(commandIndex + 1);
		}

		public virtual void Continue(int nextCommandIndex)
		{
			if (isExecuting && parentBlock != null)
			{
				parentBlock.ContinueFrom(this, nextCommandIndex);
			}
		}

		public virtual void StopParentBlock()
		{
			if (parentBlock != null)
			{
				parentBlock.Stop();
			}
		}

		public virtual string GetSummary()
		{
			return "";
		}

		public virtual Color GetButtonColor()
		{
			return Color.white;
		}
	}

	// Says a line of story text. Nothing is drawn here, so it continues at once.
	[CommandInfo("Narrative", "Say", "Writes text in a dialog box.")]
	public class Say : Command
	{
		public string storyText = "";
		public string description = "";
		public bool waitForClick = true;

		public override void OnEnter()
		{
			Continue();
		}

		public override string GetSummary()
		{
			return "\"" + storyText + "\"";
		}

		public override Color GetButtonColor()
		{
			return new Color32(184, 210, 235, 255);
		}
	}
}
