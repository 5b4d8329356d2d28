/*
 * Keeps an effect attached to a target transform, or to the main camera when no target is given
 * and autoTargetCamera is on. On every LateUpdate while its particle system plays, it moves to the
 * target position plus forwardOffset along the target's forward axis plus a fixed offset. It then
 * turns to face along the camera's horizontal line to the target.
 */
using UnityEngine;

namespace BRIMELIN
{
    class EffectFollower : MonoBehaviour
    {
        [SerializeField]
        private Transform target;
        private ParticleSystem particle;

        [SerializeField]
        private bool autoTargetCamera = true;
        [SerializeField]
        private Vector3 offset = Vector3.zero;
        [SerializeField]
        private float forwardOffset = 3.0f;

        public float ForwardOffset { get { return forwardOffset; } set { forwardOffset = value; } }
        public Transform Target { get { return target; } set { target = value; } }
        public Vector3 Offset { get { return offset; } set { offset = value; } }

        private void Start()
        {
            if (autoTargetCamera && target == null)
            {
                target = Camera.main.transform;
            }
            particle = GetComponentInChildren<ParticleSystem>();
            UpdateRotation();
        }

        private void LateUpdate()
        {
            if (target == null) { return; }
            // A stopped child particle system freezes position and rotation; with no particle
            // system at all the effect keeps following.
            if (particle && !particle.isPlaying) { return; }

            // O=Oneショット再生時は再生中の再生開始位置が移動
            // L=Loopショット再生時は自身の座標が移動
            // forwardOffset 0 でColliderのBounds基準 O:中央 L:足元
            var offset = target.forward * forwardOffset;
            // With the defaults and the camera as target, the effect sits 3 units in front of the
            // camera.
            transform.position = target.position + offset + this.offset;
            UpdateRotation();
        }

        private void UpdateRotation()
        {
            if (target == null) { return; }
            // Skipped for the camera, since the line from the camera to itself has no direction.
            if (target == Camera.main.transform) { return; }

            // 常にカメラの方を向く
            var cameraPos = Camera.main.transform.position;
            var targetPos = target.position;
            // Using the target's height removes tilt, so the effect only turns about the vertical
            // axis; a camera at (0, 5, -10) and a target at (0, 1, 0) give direction (0, 0, 10),
            // facing +z.
            var spinPosTarget = new Vector3(cameraPos.x, targetPos.y, cameraPos.z);
            var spinDir = targetPos - spinPosTarget;
            transform.localRotation = Quaternion.LookRotation(spinDir);
        }
    }
}
