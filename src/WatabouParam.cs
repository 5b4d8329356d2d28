/*
 * Inspector-editable Watabou tuning asset. It holds a movement speed, health and stamina amounts
 * labeled as restored on touch, and a distance labeled as the range at which a dragon eats it, all
 * exposed through read-only getters.
 */
using UnityEngine;

namespace BRIMELIN
{
    // ----------------------------------------------
    // 動物データ保持クラス.
    [CreateAssetMenu( menuName = "BRIMELIN/FieldAnimal/Data/WatabouParam" )]
    public class WatabouParam : FieldAnimalParamBase
    {
        [SerializeField]
        [Header( "移動スピード" )]
        private float speed = 0.2f;
        [SerializeField]
        [Header( "触れた時の体力回復量" )]
        private int addHealthValue = 5;
        [SerializeField]
        [Header( "触れた時のスタミナ回復量" )]
        private int addStaminaValue = 5;
        [SerializeField]
        [Header( "ドラゴンに食われる距離" )]
        private float dragonEatDistance = 1.0f;

        public float Speed { get { return this.speed; } }
        public int AddHealthValue { get { return this.addHealthValue; } }
        public int AddStaminaValue { get { return this.addStaminaValue; } }
        public float DragonEatDistance { get { return this.dragonEatDistance; } }
    }
}
