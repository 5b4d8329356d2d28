/*
 * Resolves text placeholders for Utage. Awake hooks CalcExpressionNotSetParam into
 * TextParser.CallbackCalcExpression, and each expression name maps to one value. That value is a
 * character name, the current NPC speaker's favourite taste, or the localized name of a recipe,
 * foodstuff or colour that other code puts in the public fields before the text is shown. Missing
 * data yields a diagnostic or fixed placeholder string instead of null.
 */
using UnityEngine;
using Utage;

namespace BRIMELIN
{
	public class ConversationParameter : SingletonMonoBehaviour<ConversationParameter>
	{
		/// <summary>
		/// Read only by the DishName placeholder; recipe is read only by RecipeName.
		/// </summary>
		public Recipe dishNameRecipe = null;
		public Recipe recipe = null;
		public ProducedFoodstuff foodstuff = null;
		public DragonColorList dragonColorList = null;
		/// <summary>
		/// Returned as is for ActionName; an empty value makes the placeholder empty.
		/// </summary>
		public string actionName = "";

		protected override void Awake() {
			base.Awake();
			TextParser.CallbackCalcExpression += CalcExpressionNotSetParam;
		}

		private void OnDestroy() {
			TextParser.CallbackCalcExpression -= CalcExpressionNotSetParam;
		}

		public object CalcExpressionNotSetParam(string exp)
		{
			// Matching is exact and case-sensitive. "playerName", for example, falls through to
			// the final string, which ends with the expression text.
			if( exp == "PlayerName" ) {
				return GetSpeakerName(CharacterRollDefiner.Instance.playerCharacter);
			}
			else if( exp == "HelperName" ) {
				return GetSpeakerName(CharacterRollDefiner.Instance.helperCharacter);
			}
			else if( exp == "DragonName" ) {
				return GetSpeakerName(CharacterRollDefiner.Instance.dragonCharacter);
			}
			else if( exp == "DragonColorName" ) {
				if( dragonColorList == null ) {
					return "dragonColorList is null.";
				}
				return dragonColorList.GetLocalizedName(DragonStatus.Instance.CurrentBodyColor);
			}
			else if( exp == "NpcName" ) {
				return "NPC名";
			}
			else if( exp == "BoyName" ) {
				return GetSpeakerName(CharacterRollDefiner.Instance.boyCharacter);
			}
			else if( exp == "GirlName" ) {
				return GetSpeakerName(CharacterRollDefiner.Instance.girlCharacter);
			}
			else if( exp == "TasteName" ) {
				// Taste, feeling and temperature come from the current speaker's Npc character.
				// With no conversation, or with a speaker that has no Npc component, they return
				// fixed placeholder text.
				var speaker = GetSpakerCharacter();
				if( speaker != null ) {
					return speaker.favoritedTaste.GetLocalizedName();
				}
				return "味名";
			}
			else if( exp == "FeelingName" ) {
				var speaker = GetSpakerCharacter();
				if( speaker != null ) {
					return speaker.favoritedMouthfeel.GetLocalizedName();
				}
				return "食感名";
			}
			else if( exp == "TempertureName" ) {
				var speaker = GetSpakerCharacter();
				if( speaker != null ) {
					return speaker.favoritedTemperature.GetLocalizedName();
				}
				return "温度名";
			}
			else if( exp == "FoodstuffName" ) {
				if( foodstuff == null ) {
					return "FoodstuffName = null";
				}
				return foodstuff.Foodstuff.GetLocalizedName();
			}
			else if( exp == "DishName" ) {
				if( dishNameRecipe == null ) {
					return "dishNameRecipe = null";
				}
				return dishNameRecipe.GetLocalizedName();
			}
			else if( exp == "RecipeName" ) {
				if( recipe == null ) {
					return "RecipeName = null";
				}
				return recipe.GetLocalizedName();
			}
			else if( exp == "ActionName" ) {
				return actionName;
			}
			else if (exp == "KeyESC")
			{
				// Returns the text that KeyBindConditionRepository gives for the Escape binding.
				string keyName = KeyBindConditionRepository.Instance.KeyNameText("Escape");
				return keyName;
			}

			return "未知のパラメタ = " + exp;
		}

		/// <summary>
		/// Returns null when there is no speaker object or when the speaker has no Npc component.
		/// </summary>
		private Character GetSpakerCharacter()
		{
			var speaker = ConversationSequencer.Instance.GetSpeakerObject();
			if( speaker == null ) {
				return null;
			}
			var npc = speaker.GetComponent<Npc>();
			if( npc == null ) {
				return null;
			}
			return npc.character;
		}

		public string GetSpeakerName(Character character)
		{
			// ヘルパーエンティティだったらプレイヤーを設定
			if( character == CharacterRollDefiner.Instance.helperEntityCharacter ) {
				// The helper entity is replaced by the GetHelper result, so the name shown is that
				// character's. The name itself comes from the character's CharacterCondition.
				character = CharacterRollDefiner.Instance.GetHelper();
			}

			CharacterCondition cond = CharacterConditionRepository.Instance.Find( character );
			return cond.GetCharacterName();
		}
	}
}
