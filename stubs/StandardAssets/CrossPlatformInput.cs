// Stand-in for the Unity Standard Assets cross-platform input (UnityStandardAssets.CrossPlatformInput) and the
// CnControls wrapper: both read the engine stand-in's UnityEngine.Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public static float GetAxis(string name)
		{
			return Input.GetAxis(name);
		}
	}
}

namespace UnityStandardAssets.CrossPlatformInput.CnControlInput
{
	public static class CrossPlatformInput
	{
		public static float GetAxisRaw(string name)
		{
			return Input.GetAxisRaw(name);
		}

		public static bool GetButton(string name)
		{
			return Input.GetButton(name);
		}

		public static bool GetButtonDown(string name)
		{
			return Input.GetButtonDown(name);
		}

		public static bool GetButtonUp(string name)
		{
			return Input.GetButtonUp(name);
		}
	}
}
