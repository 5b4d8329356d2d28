/*
 * Inspector-editable Taketonbo tuning asset. It holds health and stamina amounts labeled as
 * restored on touch, and a distance labeled as the range at which a dragon eats it, each read
 * through a getter.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu( menuName = "BRIMELIN/FieldAnimal/Data/TaketonboParam" )]
    public class TaketonboParam : FieldAnimalParamBase
    {
        [SerializeField]
        [Header( "触れた時の体力回復量" )]
        private int addHealthValue = 5;
        [SerializeField]
        [Header( "触れた時のスタミナ回復量" )]
        private int addStaminaValue = 5;
        [SerializeField]
        [Header( "ドラゴンに食われる距離" )]
        private float dragonEatDistance = 1.0f;

        public int AddHealthValue { get { return this.addHealthValue; } }
        public int AddStaminaValue { get { return this.addStaminaValue; } }
        public float DragonEatDistance { get { return this.dragonEatDistance; } }
    }
}
