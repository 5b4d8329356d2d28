/*
 * Saved dragon status: emotion and growth phase as DragonStatus enum values, a tired flag, health
 * and stamina with their maxima, and counters for ability, communication, wing actions and eating.
 * It also keeps equipment and body color indices, an array of stored body colors and several time
 * points kept as long tick counts.
 */
using System;

namespace BRIMELIN
{
	[Serializable]
	public class DragonStatusSavedata : Savedata
	{
		public DragonStatus.EmotionType emotion;
		public bool isTired;
		public int health;
		public float stamina;
		public int healthMax;
		public int physicalAbility;
		public int staminaMax;
		public int communicationLevel;
		public int wingActCount;
		public int eatCount;
		public int selectDragon;
		public int currentHeadEquipment;
		public int currentNeckEquipment;
		public int startBodyColor;
		public int currentBodyColor;
		public int nextBodyColor;
		public int[] bodyColorStorage;
		public int totalEatFoodRank;
		public long previousTimeTicks;
		public long ridePreviousTimeTicks;
		public long rideTimeTicks;
		public long growPreviousTimeTicks;
		public long emotionPreviousTimeTicks;
		public long emotionPreviousTime2Ticks;

        public DragonStatus.DragonPhase currentDragonPhase;
	}
}
