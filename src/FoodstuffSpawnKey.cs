/*
 * Serializable value that pairs a foodstuff spawn point with a string id.
 */
using System;
using UnityEngine;
namespace BRIMELIN
{
	[Serializable]
	public struct FoodstuffSpawnKey {
		[SerializeField]
		FoodstuffSpawnPoint spawnPoint;
		[SerializeField]
		string id;
		public FoodstuffSpawnKey(FoodstuffSpawnPoint spawnPoint, string id){ this.spawnPoint = spawnPoint; this.id = id; }
		public FoodstuffSpawnPoint SpawnPoint { get { return this.spawnPoint; } }
		public string Id { get { return this.id; } }
	}
}
