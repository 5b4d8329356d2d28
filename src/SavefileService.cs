/*
 * Builds save file paths under a per-user directory and checks whether a file exists there.
 * Initialize computes the directory once and caches it; GetFullPath only concatenates, so it
 * depends on Initialize having run.
 */
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
public static class SavefileService
{
	public static string savedataDirectory;
	public static bool initialized = false;

	
	public static bool Exists(string fileName)
	{
		string fullPath = GetFullPath(fileName);
		
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			return File.Exists(fullPath);
		
		default:
			Debug.LogWarning("SavefileService: platform Not Support.");
			break;
		}
		
		return false;
	}
	
	
	public static void Initialize()
	{
		if(initialized)
		{
			return;
		}
		
		savedataDirectory = GetSavedataDirectory();

		initialized = true;
	}
	
	public static string GetFullPath(string fileName)
	{
		// No separator is added here, because the directory already ends in "/", giving
		// ".../<steam id>/save.dat".
		return savedataDirectory + fileName;
	}

	public static string GetSavedataDirectory()
	{
		// The Steam user ID keeps the saves of different Steam users on one machine in separate
		// folders.
		Steamworks.CSteamID steamId = Steamworks.SteamUser.GetSteamID();

		return Application.persistentDataPath + "/" + steamId.ToString() + "/";
	}
	
	public static void Update()
	{
	}
}

}
