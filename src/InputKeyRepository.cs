/*
 * Looks up InputKey entries by input name. InputKeyList builds a name-to-key map from its
 * serialized array, and InputKeyRepository searches the current gamepad's list first, then the
 * mouse list, then the gamepad list, and returns the first hit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/InputKeyList")]
	public class InputKeyList : ScriptableObject
	{
		public InputKey[] list;

		private Dictionary<string, InputKey> dictionary = new Dictionary<string, InputKey>();

		/// <summary>
		/// Returns null until Initialize has filled the map.
		/// </summary>
		public InputKey Find(string key)
		{
			InputKey value;
			if (dictionary.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}

		public void Initialize()
		{
			// Clearing first lets repeat calls rebuild the map rather than collide; the first
			// entry per name wins, and later duplicates are only logged.
			dictionary.Clear();
			InputKey[] array = list;
			foreach (InputKey inputKey in array)
			{
				if (!dictionary.ContainsKey(inputKey.inputName))
				{
					dictionary.Add(inputKey.inputName, inputKey);
				}
				else
				{
					Debug.LogErrorFormat("ContainsKey {0} {1}", base.name, inputKey.inputName);
				}
			}
		}
	}

	public class InputKeyRepository : SingletonMonoBehaviour<InputKeyRepository>
	{
		[SerializeField]
		private InputKeyList mouseKeyList;

		[SerializeField]
		private InputKeyList gamePadKeyList;

		private bool initialized;

		public static bool Initialized
		{
			get
			{
				if (IsNullInstance)
				{
					return false;
				}
				return instance.initialized;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (mouseKeyList != null)
			{
				mouseKeyList.Initialize();
			}
			if (gamePadKeyList != null)
			{
				gamePadKeyList.Initialize();
			}
			initialized = true;
		}

		/// <summary>
		/// Which pad list is searched first depends on OptionInfo.GamePad through
		/// KeyBindConditionRepository; the result is null when no list has the key.
		/// </summary>
		public InputKey Find(string key)
		{
			InputKeyList currentGamePadKeyList = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.CurrentGamePadKeyList;
			InputKey inputKey = currentGamePadKeyList.Find(key);
			if (inputKey != null)
			{
				return inputKey;
			}
			inputKey = mouseKeyList.Find(key);
			if (inputKey != null)
			{
				return inputKey;
			}
			inputKey = gamePadKeyList.Find(key);
			if (inputKey != null)
			{
				return inputKey;
			}
			return null;
		}
	}
}
