/*
 * Holds the character assets and prepares each one exactly once. For every character it runs the
 * character's own initialization and registers its daily conversation text path with
 * LocalizedTextRepository. It then hands each present recipe and present foodstuff entry to the
 * character named in its requirement. FindTextPath falls back to a default character's
 * conversation text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class CharacterRepository : SingletonMonoBehaviour<CharacterRepository>
	{
		[SerializeField]CharacterList characterList;
		[SerializeField]Character defaultCharacter;
		[SerializeField]PresentRecipeList presentRecipes;
		[SerializeField]PresentFoodstuffList presentFoodstuffs;

		/// <summary>
		/// Guards Initialize, which is public; a second pass would add every present entry to the
		/// characters again.
		/// </summary>
		bool initialized = false;

		public List<Character> GetList()
		{
			return characterList.list;
		}


		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}

		public void Initialize()
		{
			if(initialized)
			{
				return;
			}
			initialized = true;

			foreach(Character character in characterList.list)
			{
				character.Initialize();

				var path = character.GetDailyConversationTextPath();
				if(path != null)
				{
					LocalizedTextRepository.Add(path.Path);
				}
			}
			InitPresentRecipes();
			InitPresentFoodstuffs();
		}

		void InitPresentRecipes()
		{
			if(presentRecipes == null)
			{
				return;
			}
			foreach(PresentRecipe pr in presentRecipes.list)
			{
				Character character = pr.requirement.character;
				if(character != null)
				{
					// Recipes are appended, so each character keeps them in list order.
					character.PresentRecipes.Add(pr);
				}
			}
		}

		void InitPresentFoodstuffs()
		{
			if(presentFoodstuffs == null)
			{
				return;
			}
			foreach(PresentFoodstuff pf in presentFoodstuffs.list)
			{
				Character character = pf.requirement.character;
				if(character != null)
				{
					// Foodstuffs are inserted at the front, which reverses their order: entries A
					// then B for one character end up as B, A.
					character.PresentFoodstuffs.Insert(0, pf);
				}
			}
		}

		public LocalizedTextPath FindTextPath(Character character)
		{
			if(character == null)
			{
				return null;
			}
			LocalizedTextPath path = character.GetDailyConversationTextPath();
			if(path == null)
			{
				// If the default character has no path either, null is returned.
				path = defaultCharacter.GetDailyConversationTextPath();
			}
			return path;
		}
	}
}
