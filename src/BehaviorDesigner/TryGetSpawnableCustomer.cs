/*
 * Conditional that asks the CustomerSpawner for the characters that can spawn at the current game
 * time, given the cafe travel time. It picks one of them at random into result, and an empty list
 * fails.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("生成可能なお客を取得")]
    public class TryGetSpawnableCustomer : Conditional {
        public TimeObject cafeTravelTime;
        public SharedCharacter result;
        public override TaskStatus OnUpdate()
        {
            TimeSpan time = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
            var spawnables = SingletonMonoBehaviour<CustomerSpawner>.Instance.FindSpawnableCharacters(time, cafeTravelTime);
            if (spawnables.Count == 0) { return TaskStatus.Failure; }
            // The integer Range excludes its upper bound, so with 3 candidates the index is 0, 1
            // or 2, each equally likely.
            var customerIndex = UnityEngine.Random.Range(0, spawnables.Count);
            result.Value = spawnables[customerIndex];
            return TaskStatus.Success;
        }

        public override void OnReset()
        {
            result = null;
        }
    }
}
