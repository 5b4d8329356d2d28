/*
 * Stands for one numbered fragment of a recipe on the map. Once loading finishes it reports ready,
 * gives the recipe's localized name, and reads or sets that fragment's unlock flag in the recipe's
 * condition taken from the repository.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN {
	public class RecipeFragmentSpawner : MonoBehaviour {
		[ImportableObjectReference]
		[SerializeField] private Recipe recipe;
		/// <summary>
		/// Fragment index within the recipe, kept to 0 through 3 in the Inspector.
		/// </summary>
		[SerializeField, Range(0, 3)] private int fragmentNo;
		[SerializeField] private LocalizedTextReference textReference;

		private bool isInitialized;
		
		public string RecipeName {
			get {
				// When a reference with a path is set, each read overwrites its TextID with the
				// recipe's own ID, so the name is looked up under that path. Otherwise the recipe
				// gives its name directly.
				if ( textReference != null && textReference.TextPath != null) {
					textReference.TextID = recipe.localizedName.TextID;
					return LocalizedTextRepository.Find(textReference);
				}

				return recipe.GetLocalizedName();
			}
		}
		public int FragmentNo => fragmentNo;

		private void Start() {
			StartCoroutine(Initialize());
		}

		private IEnumerator Initialize() {
			while(SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading) {
				yield return null;
			}
			
			isInitialized = true;
		}
		
		public bool IsInitialized() {
			return isInitialized;
		}
		
		public bool IsFragmentUnlocked() {
			// Each call looks the condition up again instead of caching it.
			var condtion = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
			return condtion.FragmentUnlocked(fragmentNo);
		}
		
		public bool AllFragmentUnlocked() {
			var condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
			return condition.AllFragmentUnlocked;
		}
		
		public void FragmentUnlocked() {
			var condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
			condition.SetFragment(fragmentNo, true);
		}
	}
}
