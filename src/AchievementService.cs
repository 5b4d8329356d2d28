/*
 * Keeps a 32-slot table of unlocked achievements, indexed by the AchievementID value, and mirrors
 * it to the Steam user-stats API. At start a coroutine waits for Steam, loads each achievement's
 * state into the table and only then turns mirroring on. After that, Unlock and Clear change both
 * the table and the Steam flag and mark a store as pending. Update then calls StoreStats every
 * frame until it succeeds.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    public class AchievementService : SingletonMonoBehaviour<AchievementService>
    {
        private bool trophieRegisted;
        private bool steamAchievementInitialized;
        /// <summary>
        /// Set by Unlock and Clear after a Steam change, and cleared only once StoreStats reports
        /// success, so a failed store is retried next frame.
        /// </summary>
        private bool steamAchievementStoreReqest;
        private bool[] unlocks = new bool[32];

        public void Unlock(AchievementID achievement)
        {
            // Repeat events for an already unlocked achievement skip the log and the Steam call.
            if (IsUnlocked(achievement))
                return;

            Debug.LogFormat("Achievement Unlock {0} ", achievement);
            if (steamAchievementInitialized) {
                // The enum member name is the Steam achievement name, so the two must match.
                Steamworks.SteamUserStats.SetAchievement(achievement.ToString());
                steamAchievementStoreReqest = true;
            }

            unlocks[(int)achievement] = true;
        }

        public bool IsUnlocked(AchievementID achievement)
        {
            // An ID at or past 32 reports locked instead of indexing past the table.
            if (unlocks.Length <= (int)achievement)
                return false;

            return unlocks[(int)achievement];
        }

        public void Clear(AchievementID achievement)
        {
            if (steamAchievementInitialized) {
                Steamworks.SteamUserStats.ClearAchievement(achievement.ToString());
                steamAchievementStoreReqest = true;
            }

            unlocks[(int)achievement] = false;
        }

        private IEnumerator InitSteamAchievement()
        {
            while (!SteamManager.Initialized) {
                yield return null;
            }

            // Retried every frame until the request is accepted.
            while (!Steamworks.SteamUserStats.RequestCurrentStats()) {
                yield return null;
            }

            foreach (AchievementID id in System.Enum.GetValues(typeof(AchievementID))) {
                bool unlock = false;
                Steamworks.SteamUserStats.GetAchievement(id.ToString(), out unlock);
                // Overwrites the local flag, so anything set before initialization takes the Steam
                // value.
                unlocks[(int)id] = unlock;
            }
            steamAchievementInitialized = true;
        }

        public void Start()
        {
            StartCoroutine(InitSteamAchievement());
        }

        private void Update()
        {
            if (!steamAchievementInitialized)
                return;

            if (steamAchievementStoreReqest) {
                bool result = Steamworks.SteamUserStats.StoreStats();
                steamAchievementStoreReqest = !result;
            }
        }
    }
}
