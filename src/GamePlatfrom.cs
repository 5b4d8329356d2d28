/*
 * Reports the runtime platform. Debug builds can substitute one through SetPlatform, and other
 * builds always get Application.platform.
 */
namespace BRIMELIN {

using UnityEngine;

public class GamePlatfrom
{
	static bool platformInitialized = false;
	static RuntimePlatform platform;
	public static void SetPlatform( RuntimePlatform runtimePlatform )
	{
		platform = runtimePlatform;
		platformInitialized = true;
	}

	public static bool PS4
	{
		get { return ( Platform == RuntimePlatform.PS4 ); }
	}

	public static RuntimePlatform Platform
	{
		get
		{
			// The substitute applies only in debug builds, and only after SetPlatform has been
			// called.
			if( platformInitialized && Debug.isDebugBuild )
			{
				return platform;
			}
			return Application.platform;
		}
	}

}

}
