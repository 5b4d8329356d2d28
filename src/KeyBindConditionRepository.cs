/*
 * Keeps every action's key bindings in cInput, with the gamepad binding in each action's primary
 * slot and the keyboard-and-mouse binding in its secondary slot. KeybindDictionary holds an
 * action-to-key map for each gamepad layout and one for keyboard and mouse. These maps are filled
 * from KeyBindList assets, pushed into cInput, updated by ChangeKey, and written to or read from
 * save data. Each frame, Update tracks whether the last input came from keyboard and mouse or from
 * a pad, and locks or frees the cursor to match. Initialize, run from Start, must come before
 * anything reads the dictionaries.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Serialization;

namespace BRIMELIN
{
	[System.Serializable]
	public class KeyBind
	{
		public string action;

		[FormerlySerializedAs("primaryKey")]
		public string key;

		public bool changeable = true;
	}

	public class KeyBindConditionRepository : SingletonMonoBehaviour<KeyBindConditionRepository>, ISavedataSerializer
	{
		/// <summary>
		/// Flag values, so an action can belong to several groups; two actions conflict only when
		/// their groups share a bit.
		/// </summary>
		private enum ActionGroup
		{
			Player = 1,
			Ground,
			Dragon = 4,
			Cook = 8,
			UI = 0x10
		}

		public class KeybindDictionary
		{
			private Dictionary<string, string> dictionary = new Dictionary<string, string>();

			public Dictionary<string, string> GetDictionary()
			{
				return dictionary;
			}

			/// <summary>
			/// Does not clear the map: entries missing from the list keep their values, and a later
			/// duplicate action overwrites an earlier one.
			/// </summary>
			public void Init(KeyBindList keyBindList)
			{
				KeyBind[] array = keyBindList.list;
				foreach (KeyBind keyBind in array)
				{
					Set(keyBind.action, keyBind.key);
				}
			}

			/// <summary>
			/// Throws KeyNotFoundException when the action has no entry.
			/// </summary>
			public string GetKey(string actionName)
			{
				return dictionary[actionName];
			}

			public void Set(string actionName, string keyName)
			{
				dictionary[actionName] = keyName;
			}

			/// <summary>
			/// Writes each entry into the secondary slot and keeps the primary; ApplayGamePad below
			/// is the mirror image for the primary slot.
			/// </summary>
			public void ApplyKeyboardAndMouse()
			{
				KeyBindConditionRepository instance = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance;
				foreach (KeyValuePair<string, string> item in dictionary)
				{
					instance.SetSecondaryKey(item.Key, item.Value);
				}
			}

			public void ApplayGamePad()
			{
				KeyBindConditionRepository instance = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance;
				foreach (KeyValuePair<string, string> item in dictionary)
				{
					instance.SetPrimaryKey(item.Key, item.Value);
				}
			}

			public void Save(KeybindDictionarySavedata savedata)
			{
				foreach (KeyValuePair<string, string> item in dictionary)
				{
					KeybindPair keybindPair = new KeybindPair();
					keybindPair.action = item.Key;
					keybindPair.key = item.Value;
					savedata.list.Add(keybindPair);
				}
			}

			/// <summary>
			/// Null save data or a null list leaves the map unchanged; loaded pairs overwrite
			/// matching actions and leave the others as they were.
			/// </summary>
			public void Load(KeybindDictionarySavedata loaddata)
			{
				if (loaddata == null)
				{
					return;
				}
				List<KeybindPair> list = loaddata.list;
				if (list == null)
				{
					return;
				}
				foreach (KeybindPair item in loaddata.list)
				{
					Set(item.action, item.key);
				}
			}
		}

		[SerializeField]
		private KeyBindList ps4KeyBindList;

		[SerializeField]
		private KeyBindList windowsKeyBindList;

		[SerializeField]
		private KeyBindList[] gamePadKeybinds;

		[SerializeField]
		private LocalizedTextReference keyNameText;

		/// <summary>
		/// Static, so the setting outlives any single instance and can be set before one exists.
		/// </summary>
		private static bool ps4EnterButtonAssignCircle = true;

		[SerializeField]
		private LocalizedTextPath actionNamePath;

		private bool initialized;

		private KeybindDictionary[] gamePadKeybindDictionary;

		private KeybindDictionary keyboardAndMouseKeybindDictionary;

		private Dictionary<string, ActionGroup> actionGroupDictionary;

		private bool scanning;

		private bool lastInputKeybord;

		private string scanActionName;

		private int scanInputNo;

		/// <summary>
		/// Set by OnApplicationPause on resume and consumed by the next Update.
		/// </summary>
		private bool applicationUnPaused;

		[DllImport("user32.dll")]
		public static extern bool SetCursorPos(int x, int y);

		private void Start()
		{
			Initialize();
		}

		/// <summary>
		/// Runs once. cInput is set to skip PlayerPrefs, and allowDuplicates lets one key serve
		/// several actions, so clashes are found by FindAlreadyAssingedAction instead. The action
		/// groups are built before the bindings.
		/// </summary>
		private void Initialize()
		{
			if (!initialized)
			{
				initialized = true;
				cInput.usePlayerPrefs = false;
				cInput.Init(false);
				cInput.allowDuplicates = true;
				LocaleRepository.OnLanguageChanged += OnLanguageChanged;
				InitActinGroup();
				InitKeybind();
			}
		}

		private void OnLanguageChanged()
		{
			ResetDecideAndCancelKey();
		}

		public LocalizedTextPath ActionNamePath
		{
			get
			{
				return actionNamePath;
			}
		}

		public KeyBindList KeyboardAndMouseBindList
		{
			get
			{
				return windowsKeyBindList;
			}
		}

		public KeyBindList[] GamePadKeybinds
		{
			get
			{
				return gamePadKeybinds;
			}
		}

		private void ResetDecideAndCancelKey()
		{
		}

		private void OnDestroy()
		{
			LocaleRepository.OnLanguageChanged -= OnLanguageChanged;
		}

		/// <summary>
		/// Only the currently selected gamepad layout is reset from its asset; the other layouts'
		/// dictionaries keep their edited keys.
		/// </summary>
		public void ResetDefault()
		{
			cInput.ResetInputs();
			int gamePad = SingletonMonoBehaviour<OptionInfo>.Instance.GamePad;
			gamePadKeybindDictionary[gamePad].Init(gamePadKeybinds[gamePad]);
			UpdateGamePadKeybind();
			keyboardAndMouseKeybindDictionary.Init(KeyboardAndMouseBindList);
			keyboardAndMouseKeybindDictionary.ApplyKeyboardAndMouse();
		}

		/// <summary>
		/// OptionInfo.GamePad must be a valid index into gamePadKeybinds.
		/// </summary>
		public KeyBindList CurrentGamePadListBindList
		{
			get
			{
				int gamePad = SingletonMonoBehaviour<OptionInfo>.Instance.GamePad;
				return gamePadKeybinds[gamePad];
			}
		}

		public InputKeyList CurrentGamePadKeyList
		{
			get
			{
				return CurrentGamePadListBindList.keyList;
			}
		}

		/// <summary>
		/// Each gamepad list's icon list is initialized here, not in InputKeyRepository. Pad
		/// bindings are applied before keyboard ones because SetSecondaryKey reads the primary slot
		/// to carry it over. The fixed SetKey calls that follow override both slots of their
		/// actions, and the four axes are built from the move and camera actions.
		/// </summary>
		private void InitKeybind()
		{
			cInput.Clear();
			gamePadKeybindDictionary = new KeybindDictionary[gamePadKeybinds.Length];
			KeyBindList[] array = gamePadKeybinds;
			foreach (KeyBindList keyBindList in array)
			{
				if (keyBindList.keyList != null)
				{
					keyBindList.keyList.Initialize();
				}
			}
			for (int j = 0; j < gamePadKeybinds.Length; j++)
			{
				gamePadKeybindDictionary[j] = new KeybindDictionary();
				gamePadKeybindDictionary[j].Init(gamePadKeybinds[j]);
			}
			keyboardAndMouseKeybindDictionary = new KeybindDictionary();
			keyboardAndMouseKeybindDictionary.Init(KeyboardAndMouseBindList);
			UpdateGamePadKeybind();
			keyboardAndMouseKeybindDictionary.ApplyKeyboardAndMouse();
			ResetDecideAndCancelKey();
			SetKey(InputAlias.UIVerticalNegative, "Mouse Wheel Down", null);
			SetKey(InputAlias.UIVerticalPositive, "Mouse Wheel Up", null);
			SetKey(InputAlias.UIHorizontalNegative, "LeftArrow", null);
			SetKey(InputAlias.UIHorizontalPositive, "RightArrow", null);
			SetKey(InputAlias.DebugSwitchDragon, "F8", null);
			SetKey(InputAlias.DebugLShift, "LeftShift", null);
			cInput.SetAxis("MoveHorizontal", InputAlias.MoveLeft, InputAlias.MoveRight);
			cInput.SetAxis("MoveVertical", InputAlias.MoveBack, InputAlias.MoveForward);
			cInput.SetAxis("CameraHorizontal", InputAlias.CameraLeft, InputAlias.CameraRight);
			cInput.SetAxis("CameraVertical", InputAlias.CameraBack, InputAlias.CameraForward);
			SetKey(InputAlias.Escape, "Escape", null);
		}

		public string FindKey(string action, int inputNo = 1)
		{
			return cInput.GetText(action, inputNo);
		}

		public void UpdateGamePadKeybind()
		{
			int gamePad = SingletonMonoBehaviour<OptionInfo>.Instance.GamePad;
			gamePadKeybindDictionary[gamePad].ApplayGamePad();
		}

		/// <summary>
		/// inputNo 1 edits the primary (gamepad) slot and 2 the secondary. The stored value is read
		/// back from cInput rather than taken from key, so the dictionary matches what cInput
		/// holds. Any other inputNo changes no slot but still writes into the keyboard-and-mouse
		/// dictionary.
		/// </summary>
		public void ChangeKey(string action, string key, int inputNo)
		{
			if (inputNo == 1)
			{
				SetPrimaryKey(action, key);
			}
			else if (inputNo == 2)
			{
				SetSecondaryKey(action, key);
			}
			string value = FindKey(action, inputNo);
			KeybindDictionary keybindDictionary = GetKeybindDictionary(inputNo);
			keybindDictionary.Set(action, value);
		}

		private void SetSecondaryKey(string action, string secondaryKey)
		{
			string text = cInput.GetText(action, 1);
			cInput.ChangeKey(action, text, secondaryKey);
		}

		private void SetKey(string action, string primaryKey, string secondaryKey)
		{
			if (cInput.Exist(action))
			{
				cInput.ChangeKey(action, primaryKey, secondaryKey);
			}
			else
			{
				cInput.SetKey(action, primaryKey, secondaryKey);
			}
		}

		/// <summary>
		/// For a new action only the primary is set; for an existing one the current secondary is
		/// read and passed back so it survives.
		/// </summary>
		private void SetPrimaryKey(string action, string primaryKey)
		{
			if (cInput.Exist(action))
			{
				string text = cInput.GetText(action, 2);
				cInput.ChangeKey(action, primaryKey, text);
			}
			else
			{
				cInput.SetKey(action, primaryKey);
			}
		}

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

		public static void SetPS4EnterButtonAssignCircle(bool enterButtonAssignCircle)
		{
			ps4EnterButtonAssignCircle = enterButtonAssignCircle;
		}

		public static bool PS4EnterButtonAssignCircle()
		{
			return ps4EnterButtonAssignCircle;
		}

		public bool Scaning
		{
			get
			{
				return scanning;
			}
		}

		/// <summary>
		/// Unless a scan is already running, starts a cInput key scan for the slot and records what
		/// is being scanned for Update; the boolean arguments differ between slot 1 and every other
		/// slot.
		/// </summary>
		public void ChangeScankey(string actionName, int inputNo)
		{
			if (!scanning)
			{
				if (inputNo == 1)
				{
					cInput.ChangeKey(actionName, inputNo, false, false, true, true, false);
				}
				else
				{
					cInput.ChangeKey(actionName, inputNo, false, true, false, false, true);
				}
				scanInputNo = inputNo;
				scanActionName = actionName;
				scanning = true;
			}
		}

		protected void Update()
		{
			if (!SingletonMonoBehaviour<OptionInfo>.IsNullInstance)
			{
				cInput.mouseSensitivity = SingletonMonoBehaviour<OptionInfo>.Instance.MouseSensitivity;
			}
			if (scanning)
			{
				// Completion waits until cInput has stopped scanning and no key, mouse or pad
				// input is held. Then the key stored in the dictionary for the scanned action is
				// pushed back through ChangeKey.
				if (cInput.scanning || MouseOrMouseInput() || PadInput())
				{
					return;
				}
				KeybindDictionary keybindDictionary = GetKeybindDictionary(scanInputNo);
				string key = keybindDictionary.GetKey(scanActionName);
				ChangeKey(scanActionName, key, scanInputNo);
				scanning = false;
			}
			else
			{
				// Switches to keyboard mode on any keyboard or mouse input. It switches back to
				// pad mode only on pad input with no keyboard or mouse input that frame. On the
				// first frame after resuming, detection is skipped and PadInput's result is
				// discarded.
				if (!applicationUnPaused)
				{
					if (!lastInputKeybord)
					{
						if (MouseOrMouseInput())
						{
							lastInputKeybord = true;
						}
					}
					else if (PadInput() && !MouseOrMouseInput())
					{
						lastInputKeybord = false;
					}
				}
				else
				{
					applicationUnPaused = false;
					PadInput();
				}
				// Keyboard mode frees the cursor only while MouseCursor.EnableGUI is set and locks
				// it otherwise; pad mode always locks it.
				if (lastInputKeybord)
				{
					if (MouseCursor.EnableGUI)
					{
						if (MouseCursor.IsHideAndLock())
						{
							MouseCursor.HideAndLock(false);
						}
					}
					else if (!MouseCursor.IsHideAndLock())
					{
						MouseCursor.HideAndLock(true);
					}
				}
				else if (!MouseCursor.IsHideAndLock())
				{
					MouseCursor.HideAndLock(true);
				}
			}
			if (Debug.isDebugBuild)
			{
				if (Input.GetKeyDown(KeyCode.Home))
				{
					Input.ResetInputAxes();
				}
				if (Input.GetKeyDown(KeyCode.End))
				{
					// Moves the OS cursor to the screen centre through user32, e.g. to (960, 540)
					// on a 1920×1080 screen.
					SetCursorPos(Screen.width / 2, Screen.height / 2);
				}
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				Debug.Log("Application Pause");
				// Pausing frees the cursor at once; resuming only sets a flag for Update.
				Cursor.lockState = CursorLockMode.None;
			}
			else
			{
				Debug.Log("Application UnPause");
				applicationUnPaused = true;
			}
		}

		public bool LastInputKeybord
		{
			get
			{
				return lastInputKeybord;
			}
		}

		public bool PadInput()
		{
			// KeyCode values 330 to 349 are JoystickButton0 to JoystickButton19; joystick axes are
			// checked through cInput.
			for (int i = 330; i <= 349; i++)
			{
				if (Input.GetKey((KeyCode)i))
				{
					return true;
				}
			}
			if (cInput.JoyAxisInput())
			{
				return true;
			}
			return false;
		}

		public bool MouseMove()
		{
			float num = cInput.deadzone;
			float axis = Input.GetAxis("Mouse Horizontal");
			float axis2 = Input.GetAxis("Mouse Vertical");
			// Either mouse axis past cInput's deadzone counts as movement: with a deadzone of 0.1,
			// a reading of 0.05 does not count and 0.2 does.
			if (Mathf.Abs(axis) > num || Mathf.Abs(axis2) > num)
			{
				return true;
			}
			return false;
		}

		public bool MouseOrMouseInput()
		{
			// Codes 8 to 319 span the keyboard keys and 323 to 329 are Mouse0 to Mouse6; the wheel
			// and mouse movement count too.
			for (int i = 8; i <= 319; i++)
			{
				if (Input.GetKey((KeyCode)i))
				{
					return true;
				}
			}
			for (int j = 323; j <= 329; j++)
			{
				if (Input.GetKey((KeyCode)j))
				{
					return true;
				}
			}
			if (Input.GetAxis("Mouse Wheel") != 0f)
			{
				return true;
			}
			if (MouseMove())
			{
				return true;
			}
			return false;
		}

		public string KeyNameText(string keyName)
		{
			// Reuses one shared reference by changing its TextID before the lookup.
			keyNameText.TextID = keyName;
			return LocalizedTextRepository.Find(keyNameText);
		}

		public bool IsChangeable(string actionName, int inputNo)
		{
			KeyBindList keyBindList = GetKeyBindList(inputNo);
			// Actions absent from the current device's list are treated as changeable.
			KeyBind keyBind = System.Array.Find(keyBindList.list, (KeyBind c) => c.action == actionName);
			if (keyBind == null)
			{
				return true;
			}
			return keyBind.changeable;
		}

		public bool AssignableAction(string actionName)
		{
			return actionGroupDictionary.ContainsKey(actionName);
		}

		/// <summary>
		/// actionName must be in the group table, or the indexer throws KeyNotFoundException.
		/// Returns the first action, as enumerated, in the slot's dictionary that is bound to
		/// keyName and whose group shares a bit with actionName's; otherwise it returns an empty
		/// string. Actions without a group never match. For example, rebinding Walk (Player) onto
		/// MoveForward's key matches, since 1 &amp; 5 is 1, while Jump against FlapWings gives 1
		/// &amp; 4, which is 0, so there is no clash.
		/// </summary>
		public string FindAlreadyAssingedAction(string keyName, string actionName, int inputNo)
		{
			KeybindDictionary keybindDictionary = GetKeybindDictionary(inputNo);
			ActionGroup actionGroup = actionGroupDictionary[actionName];
			Dictionary<string, string> dictionary = keybindDictionary.GetDictionary();
			foreach (KeyValuePair<string, string> item in dictionary)
			{
				if (!(item.Value == keyName))
				{
					continue;
				}
				ActionGroup value;
				if (actionGroupDictionary.TryGetValue(item.Key, out value) && (value & actionGroup) != 0)
				{
					return item.Key;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Slot 1 maps to the dictionary of the current gamepad layout; every other value maps to
		/// keyboard and mouse.
		/// </summary>
		private KeybindDictionary GetKeybindDictionary(int inputNo)
		{
			if (inputNo == 1)
			{
				int gamePad = SingletonMonoBehaviour<OptionInfo>.Instance.GamePad;
				return gamePadKeybindDictionary[gamePad];
			}
			return keyboardAndMouseKeybindDictionary;
		}

		private KeyBindList GetKeyBindList(int inputNo)
		{
			if (inputNo == 1)
			{
				return CurrentGamePadListBindList;
			}
			return windowsKeyBindList;
		}

		/// <summary>
		/// Only these actions can be checked for clashes or pass AssignableAction; none of them is
		/// given the Ground or UI flag.
		/// </summary>
		private void InitActinGroup()
		{
			Dictionary<string, ActionGroup> dictionary = new Dictionary<string, ActionGroup>();
			dictionary["MoveForward"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["MoveBack"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["MoveLeft"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["MoveRight"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["Walk"] = ActionGroup.Player;
			dictionary["CameraForward"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraBack"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraLeft"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraRight"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraReset"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraLeftRotate"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CameraRightRotate"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["Action"] = ActionGroup.Player;
			dictionary["Jump"] = ActionGroup.Player;
			dictionary["Whistle"] = ActionGroup.Player;
			dictionary["FlapWings"] = ActionGroup.Dragon;
			dictionary["Descend"] = ActionGroup.Dragon;
			dictionary["MainMenu"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["DishMenu"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["ReturnToCafe"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["Pause"] = ActionGroup.Player | ActionGroup.Dragon;
			dictionary["CookActionUp"] = ActionGroup.Cook;
			dictionary["CookActionDown"] = ActionGroup.Cook;
			dictionary["CookActionLeft"] = ActionGroup.Cook;
			dictionary["CookActionRight"] = ActionGroup.Cook;
			dictionary["CookActionUp2"] = ActionGroup.Cook;
			dictionary["CookActionDown2"] = ActionGroup.Cook;
			dictionary["CookActionLeft2"] = ActionGroup.Cook;
			dictionary["CookActionRight2"] = ActionGroup.Cook;
			actionGroupDictionary = dictionary;
		}

		/// <summary>
		/// Writes one entry per gamepad layout in array order, which OnLoad relies on to match
		/// entries by index.
		/// </summary>
		public Savedata OnSave()
		{
			KeyBindConditionRepositorySavedata keyBindConditionRepositorySavedata = new KeyBindConditionRepositorySavedata();
			keyBindConditionRepositorySavedata.gamePads = new List<KeybindDictionarySavedata>();
			for (int i = 0; i < gamePadKeybindDictionary.Length; i++)
			{
				KeybindDictionarySavedata keybindDictionarySavedata = new KeybindDictionarySavedata();
				gamePadKeybindDictionary[i].Save(keybindDictionarySavedata);
				keyBindConditionRepositorySavedata.gamePads.Add(keybindDictionarySavedata);
			}
			keyBindConditionRepositorySavedata.keyboardAndMouse = new KeybindDictionarySavedata();
			keyboardAndMouseKeybindDictionary.Save(keyBindConditionRepositorySavedata.keyboardAndMouse);
			return keyBindConditionRepositorySavedata;
		}

		public void OnLoad(Savedata ld)
		{
			// Gamepad entries load only when there are between 1 and the number of layouts of
			// them, each into the layout of the same index. With three layouts, two saved entries
			// fill the first two, and four saved entries load none. After loading, the current pad
			// layout and the keyboard bindings are pushed back into cInput.
			KeyBindConditionRepositorySavedata keyBindConditionRepositorySavedata = ld as KeyBindConditionRepositorySavedata;
			if (keyBindConditionRepositorySavedata.gamePads.Count > 0 && keyBindConditionRepositorySavedata.gamePads.Count <= gamePadKeybindDictionary.Length)
			{
				for (int i = 0; i < keyBindConditionRepositorySavedata.gamePads.Count; i++)
				{
					KeybindDictionarySavedata loaddata = keyBindConditionRepositorySavedata.gamePads[i];
					gamePadKeybindDictionary[i].Load(loaddata);
				}
			}
			keyboardAndMouseKeybindDictionary.Load(keyBindConditionRepositorySavedata.keyboardAndMouse);
			UpdateGamePadKeybind();
			keyboardAndMouseKeybindDictionary.ApplyKeyboardAndMouse();
		}

		public System.Type GetSavedataType()
		{
			return typeof(KeyBindConditionRepositorySavedata);
		}
	}
}
