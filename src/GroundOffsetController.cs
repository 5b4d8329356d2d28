/*
 * Raises the uSky ground offset as the player climbs. Start finds the object tagged Player once.
 * Every LateUpdate maps the player's height to a 0 to 1 rate and sets GroundOffset to the matching
 * point between offsetMin and offsetMax.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class GroundOffsetController : MonoBehaviour
    {
        [SerializeField]
        private float targetYMin;
        [SerializeField]
        private float targetYMax = 100;

        [SerializeField]
        private float offsetMin;
        [SerializeField]
        private float offsetMax = 10000;

        private Transform target;

        private float OffsetRate
        {
            get
            {
                if (target == null)
                {
                    return 0;
                }
                var height = Mathf.Max(target.position.y, targetYMin);
                // Heights below targetYMin count as 0, and the rate reaches 1 at targetYMin +
                // targetYMax; with the defaults a height of 25 gives 0.25 and an offset of 2500.
                return Mathf.Clamp((height - targetYMin) / targetYMax, 0, 1);
            }
        }

        void Start()
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            if (player)
            {
                target = player.transform;
            }
        }

        private void LateUpdate()
        {
            if (target == null) { return; }
            if (uSkyPro.instance == null) return;

            uSkyPro.instance.GroundOffset = Mathf.Lerp(offsetMin, offsetMax, OffsetRate);
        }
    }
}
