/*
 * Base of the daily-conversation Selection commands. Each one checks a condition in OnEnter and
 * adds the blocks that fit to the conversation's ConversationSelector, which later picks one at
 * random. The selector is the one above the flowchart (on the conversation object); one is added
 * to the flowchart object if there is none.
 */
using System.Collections.Generic;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	public abstract class DailySelectionBase : Command
	{
		private ConversationSelector selectorCache;

		protected ConversationSelector selector
		{
			get
			{
				if (this.selectorCache == null)
				{
					this.selectorCache = this.GetComponentInParent<ConversationSelector>();
					if (this.selectorCache == null)
					{
						this.selectorCache = this.gameObject.AddComponent<ConversationSelector>();
					}
				}
				return this.selectorCache;
			}
		}

		protected void AddSelect(string blockName)
		{
			this.selector.Selection(blockName);
		}

		protected void AddSelect(string blockName, List<RecipeAndFragment> presentRecipes, Recipe tradeDishRecipe)
		{
			this.selector.Selection(blockName, presentRecipes, tradeDishRecipe);
		}

		protected void AddSelect(string blockName, ItemDataFoodstuff presentFoodstuff, Recipe tradeDishRecipe)
		{
			this.selector.Selection(blockName, presentFoodstuff, tradeDishRecipe);
		}

		/// <summary>
		/// True when the running conversation has a block of that name.
		/// </summary>
		protected bool ExistBlock(string blockName)
		{
			var conversation = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetConversation();
			return conversation != null && conversation.ExistFlowBlock(blockName);
		}
	}
}
