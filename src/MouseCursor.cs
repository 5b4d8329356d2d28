/*
 * Static wrapper over Cursor.lockState, plus a GUI flag that KeyBindConditionRepository reads when
 * choosing whether to lock.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MouseCursor
	{
		private static bool enableGUI;

		public static bool EnableGUI
		{
			get
			{
				return enableGUI;
			}
			set
			{
				enableGUI = value;
			}
		}

		/// <summary>
		/// A lock request is ignored while the pointer is at or above the top screen edge; only
		/// lockState changes, not visibility.
		/// </summary>
		public static void HideAndLock(bool hideAndLock)
		{
			if (hideAndLock && Input.mousePosition.y >= (float)Screen.height)
			{
				return;
			}
			if (hideAndLock)
			{
				Cursor.lockState = CursorLockMode.Locked;
			}
			else
			{
				Cursor.lockState = CursorLockMode.None;
			}
		}

		public static bool IsHideAndLock()
		{
			if (Cursor.lockState == CursorLockMode.Locked)
			{
				return true;
			}
			return false;
		}
	}
}
