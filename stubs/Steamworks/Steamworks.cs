// Stand-in for Steamworks.NET and its SteamManager: a local user id and achievements kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	// No Steam client here: the local stand-in is always ready.
	public static bool Initialized
	{
		get { return true; }
	}
}

namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public static class SteamUser
	{
		public const ulong DefaultLocalId = 1;

		// The local user id comes from the STEAM_USER_ID environment variable, or a fixed default.
		public static CSteamID GetSteamID()
		{
			ulong id;
			string setting = Environment.GetEnvironmentVariable("STEAM_USER_ID");
			if (string.IsNullOrEmpty(setting) || !ulong.TryParse(setting, out id))
			{
				id = DefaultLocalId;
			}
			return new CSteamID(id);
		}
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, bool> stored = new Dictionary<string, bool>();

		static SteamUserStats()
		{
			UnityEngine.PlayerLoopHooks.EngineReset += ResetAll;
		}

		public static bool RequestCurrentStats()
		{
			return true;
		}

		public static bool GetAchievement(string name, out bool achieved)
		{
			achievements.TryGetValue(name, out achieved);
			return true;
		}

		public static bool SetAchievement(string name)
		{
			achievements[name] = true;
			return true;
		}

		public static bool ClearAchievement(string name)
		{
			achievements[name] = false;
			return true;
		}

		public static bool StoreStats()
		{
			foreach (var pair in achievements)
			{
				stored[pair.Key] = pair.Value;
			}
			return true;
		}

		// Host side: whether an achievement has been unlocked and stored.
		public static bool IsStored(string name)
		{
			bool achieved;
			return stored.TryGetValue(name, out achieved) && achieved;
		}

		// Host side: forget every achievement (also when the engine stand-in is reset).
		public static void ResetAll()
		{
			achievements.Clear();
			stored.Clear();
		}
	}
}
