/*
 * Lets UI buttons be polled like input by key name. OnButtonDown, OnButtonPressed and OnButtonUp
 * each set a flag in their own dictionary, and the matching Get method reads it, returning false
 * for a key that has no flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class ButtonClickToInputReplacer : SingletonMonoBehaviour<ButtonClickToInputReplacer>
	{
		//Up,Down,Pressedの状態をpressedから即座に反映するのではなくFrame終了で開放する
		private Dictionary<string, bool> inputDownDictionary = new Dictionary<string, bool>();
		private Dictionary<string, bool> inputUpDictionary = new Dictionary<string, bool>();
		private Dictionary <string, bool>inputPressedDictionary = new Dictionary<string, bool>();

		public void OnButtonDown(string keyName)
		{
			inputDownDictionary[keyName] = true;
		}

		public void OnButtonPressed(string keyName)
		{
			inputPressedDictionary[keyName] = true;
		}

		public void OnButtonUp(string keyName)
		{
			inputUpDictionary[keyName] = true;
		}

		public bool GetButtonDown(string name)
		{
			bool isDown;
			if (inputDownDictionary.TryGetValue(name, out isDown))
			{
				return isDown;
			}
			return false;
		}

		public bool GetButtonPressed(string name)
		{
			bool isPressed;
			if (inputPressedDictionary.TryGetValue(name, out isPressed))
			{
				return isPressed;
			}
			return false;
		}

		public bool GetButtonUp(string name)
		{
			bool isUp;
			if (inputUpDictionary.TryGetValue(name, out isUp))
			{
				return isUp;
			}
			return false;
		}

		/// <summary>
		/// Runs after every Update, so a flag set during a frame can be read until that frame ends
		/// and then drops back to false.
		/// </summary>
		private void LateUpdate()
		{
			inputPressedDictionary.Clear();
			inputDownDictionary.Clear();
			inputUpDictionary.Clear();
		}
	}
}
