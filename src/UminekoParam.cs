/*
 * Inspector-editable Umineko tuning asset for an elliptical circling flight. It holds the seconds
 * per lap, the ellipse width and height, the speeds for reaching the circling point and for
 * escaping, a distance from the spawn area beyond which it disappears, and the starting state.
 * Every value is read-only through a getter.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu( menuName = "BRIMELIN/FieldAnimal/Data/UminekoParam" )]
    public class UminekoParam : FieldAnimalParamBase
    {
        /// <summary>
        /// With the defaults, one lap around the 10 by 5 ellipse takes 20 seconds.
        /// </summary>
        [SerializeField]
        [Header( "楕円を一周する秒数" )]
        private float turnAroundTime = 20.0f;
        [SerializeField]
        [Header( "楕円横幅" )]
        private float turnCircleWidth = 10.0f;
        [SerializeField]
        [Header( "楕円縦幅" )]
        private float turnCircleHeight = 5.0f;
        [SerializeField]
        [Header( "旋回ポイントまでの移動スピード" )]
        private float speedMoveToCircle = 2.0f;
        [SerializeField]
        [Header( "逃げるときのスピード" )]
        private float speedEscapeState = 2.0f;
        [SerializeField]
        [Header( "SpawnAreaから離れたら消える距離" )]
        private float destroyDistance = 10.0f;
        /// <summary>
        /// Unity stores the enum in the asset as its number, so reordering the members of
        /// Umineko.State would change which state existing assets start in.
        /// </summary>
        [SerializeField]
        [Header( "どの状態から始まるか？" )]
        private Umineko.State startState = Umineko.State.TurningFlight;

        public float TurnAroundTime { get { return this.turnAroundTime; } }
        public float TurnCircleWidth { get { return this.turnCircleWidth; } }
        public float TurnCircleHeight { get { return this.turnCircleHeight; } }
        public float SpeedMoveToCircle { get { return this.speedMoveToCircle; } }
        public float SpeedEscapeState { get { return this.speedEscapeState; } }
        public float DestroyDistance { get { return this.destroyDistance; } }
        public Umineko.State StartState { get { return this.startState; } }

    }
}
