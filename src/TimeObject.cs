/*
 * Importable asset wrapping a single GameTime, serialized privately and exposed read-only through
 * Time.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/TimeObject")]
    public class TimeObject : ImportableObjectBase
    {
        [SerializeField]
        private GameTime time;
        public GameTime Time
        {
            get { return time; }
        }
    }
}
