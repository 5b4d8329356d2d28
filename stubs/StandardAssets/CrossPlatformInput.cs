// Stand-in for the Unity Standard Assets cross-platform input (UnityStandardAssets.CrossPlatformInput) and the
// CnControls wrapper: both read the engine stand-in's UnityEngine.Input; the wrapper (which PlayerInputUtil.cs
// aliases as cInput) reads the cInput binding table first, then the named buttons and axes of UnityEngine.Input.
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
			float value = cInput.GetAxis(name);
			return value != 0f ? value : Input.GetAxisRaw(name);
		}

		public static bool GetButton(string name)
		{
			return cInput.GetButton(name) || Input.GetButton(name);
		}

		public static bool GetButtonDown(string name)
		{
			return cInput.GetButtonDown(name) || Input.GetButtonDown(name);
		}

		public static bool GetButtonUp(string name)
		{
			return cInput.GetButtonUp(name) || Input.GetButtonUp(name);
		}
	}
}
