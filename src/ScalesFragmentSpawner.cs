/*
 * Marks one scales fragment on the map. It waits for loading, shows its localized name, and reads
 * or sets the fragment's unlock flag in the single scales-fragments condition that every such
 * spawner shares.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN {
	public class ScalesFragmentSpawner : MonoBehaviour {
		[SerializeField, Range(0, 4)] private int fragmentNo;
		[SerializeField] private LocalizedTextReference textReference;

		private bool isInitialized;
		
		public string LocalizedName {
			get {
				return LocalizedTextRepository.Find(textReference);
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
			var condtion = SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetScalesFragmentsCondition();
			return condtion.FragmentUnlocked(fragmentNo);
		}
		
		/// <summary>
		/// Only ever sets the flag to true; nothing here clears it.
		/// </summary>
		public void FragmentUnlocked() {
			var condition = SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetScalesFragmentsCondition();
			condition.SetFragment(fragmentNo, true);
		}
	}
}
