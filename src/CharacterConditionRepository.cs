/*
 * Keeps one satisfaction record per character and lets it be found by character. The record list
 * and the lookup dictionary are built together, in character-list order: Awake calls Initialize,
 * which creates both and fills them through NewGame. Loading does not create records. Each saved
 * entry is matched to an existing record by its character reference, and the saved values are
 * copied into that record, so NewGame must already have run for every saved character.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class CharacterConditionRepository : SingletonMonoBehaviour<CharacterConditionRepository>, ISavedataSerializer
	{
		[SerializeField]CharacterRepository characterRepository;
		[SerializeField]List<CharacterCondition> characterConditions;
		Dictionary<Character, CharacterCondition> characterConditionDictionary;

		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}

		public void Initialize()
		{
			// NewGame reads the character list, so when the inspector field is empty the singleton
			// instance is used instead.
			if(characterRepository == null)
			{
				characterRepository = SingletonMonoBehaviour<CharacterRepository>.Instance;
			}
			// The serialized list is replaced, so entries set in the inspector never survive
			// Initialize.
			characterConditions = new List<CharacterCondition>();
			characterConditionDictionary = new Dictionary<Character, CharacterCondition>();
			NewGame();
		}

		public void NewGame()
		{
			characterConditions.Clear();
			characterConditionDictionary.Clear();
			List<Character> characters = characterRepository.GetList();
			foreach(Character character in characters)
			{
				var cd = new CharacterCondition(character);
				characterConditions.Add(cd);
				// Dictionary.Add throws if the same character appears twice in the character list.
				characterConditionDictionary.Add(character, cd);
			}
		}

		public CharacterCondition Find(Character character)
		{
			// The list and the dictionary are created together, so a null list means Initialize
			// has not run yet. An unknown character also yields null, because TryGetValue leaves
			// its out value at default.
			if(characterConditions == null)
			{
				return null;
			}
			CharacterCondition find;
			characterConditionDictionary.TryGetValue(character, out find);
      return find;
		}

		public List<CharacterCondition> GetList()
		{
			// Returns the live list; adding or removing entries would leave the dictionary out of
			// step.
			return characterConditions;
		}

    public void SetAllCharacterSatisfaction(float satisfaction)
    {
			foreach(var chara in characterConditions)
			{
				chara.Satisfaction = satisfaction;
			}
    }

    public Savedata OnSave()
		{
			var ret = new CharacterConditionRepositorySavedata();
			Savedata.SaveDataList<CharacterConditionSavedata, CharacterCondition>(out ret.characterConditions, characterConditions);
			return ret;
		}

		public void OnLoad(Savedata ld)
		{
			var ret = ld as CharacterConditionRepositorySavedata;
			foreach(var cs in ret.characterConditions)
			{
				Character character;
				Savedata.LoadReference(out character, cs.character);
				// Saved entries whose character no longer resolves are skipped.
				if(character == null)
				{
					continue;
				}
				CharacterCondition cc = Find(character);
				// Copies into the existing object rather than replacing it, so the list and the
				// dictionary keep sharing one record.
				Savedata.LoadDirect(cc, cs);
			}
		}
		public System.Type GetSavedataType()
		{
			return typeof(CharacterConditionRepositorySavedata);
		}
	}
}
