/*
 * Holds one daily conversation candidate: its block name, plus optional present recipes or present
 * foodstuff and a trade dish recipe. Each constructor sets at most one kind of present and leaves
 * the other null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class DailyConversationBlock 
	{
		public string				blockName;
		public Recipe 				tradeDishRecipe;
		/// <summary>
		/// The caller's list is stored by reference, so later changes to it show here.
		/// </summary>
		public List< RecipeAndFragment >	presentRecieps;
		public ItemDataFoodstuff	presentFoodstuff;

		public DailyConversationBlock( string blockName )
		{
			this.blockName = blockName;
			presentRecieps = null;
			presentFoodstuff = null;
			tradeDishRecipe = null;
		}

		public DailyConversationBlock( string blockName, List< RecipeAndFragment > presentRecieps, Recipe tradeDishRecipe )
		{
			this.blockName = blockName;
			this.presentRecieps = presentRecieps;
			presentFoodstuff = null;
			this.tradeDishRecipe = tradeDishRecipe;
		}
		
		public DailyConversationBlock( string blockName, ItemDataFoodstuff present, Recipe tradeDishRecipe )
		{
			this.blockName = blockName;
			presentRecieps = null;
			presentFoodstuff = present;
			this.tradeDishRecipe = tradeDishRecipe;
		}
	}
}
