/*
 * Gathers candidate daily conversation blocks and picks one at random. Each Selection overload
 * wraps a block name and optional present or trade data into a DailyConversationBlock. Add keeps a
 * candidate only if the sequencer's current conversation has a flow block with that name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class ConversationSelector : MonoBehaviour 
	{
		public List< DailyConversationBlock > list = new List< DailyConversationBlock >();

		/// <summary>
		/// Index of the last pick; -1 means nothing has been picked since Clear.
		/// </summary>
		private int lastSelectNo = -1;
		
		public void Clear()
		{
			list.Clear();
			lastSelectNo = -1;
		}

		private bool ExistBlock( string blockName )
		{
			var conversation = ConversationSequencer.Instance.GetConversation();
			var block = conversation.FindFlowBlock( blockName );
			return (block != null);
		}

		public void Selection( string blockName )
		{
			Add( new DailyConversationBlock( blockName ) );
		}

		public void Selection( string blockName, List< RecipeAndFragment > presentRecieps, Recipe tradeDishRecipe )
		{
			Add( new DailyConversationBlock( blockName, presentRecieps, tradeDishRecipe ) );
		}
		
		public void Selection( string blockName, ItemDataFoodstuff foodsutff, Recipe tradeDishRecipe )
		{
			Add( new DailyConversationBlock( blockName, foodsutff, tradeDishRecipe ) );
		}

		public bool Exist
		{
			get{
				return (list.Count > 0);
			}
		}

		private void Add( DailyConversationBlock block )
		{
			// Names with no matching flow block are dropped silently, so Exist can stay false
			// after Selection calls.
			if( !ExistBlock( block.blockName ) ) {
				return;
			}
			
			list.Add( block );
			
		}

		public string RandomSelect()
		{
			if( !Exist ) {
				return string.Empty;
			}
			
			// The upper bound is exclusive: with 3 entries the pick is 0, 1 or 2. Each call is
			// independent, so the same block can come up twice in a row.
			lastSelectNo = UnityEngine.Random.Range( 0, list.Count );
			// StartConversation clears the stored block, so this must run after the conversation
			// has started for the choice to be kept.
			ConversationSequencer.Instance.OnDilayConversationSelected( list[ lastSelectNo ] );
			return list[ lastSelectNo ].blockName;
		}
		
	}
}
