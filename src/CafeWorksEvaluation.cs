/*
 * A score band: values from lower to upper map to score.
 */
namespace BRIMELIN
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "BRIMELIN/Data/CafeWorksEvaluation")]
    public class CafeWorksEvaluation : ImportableObjectBase
    {
        public int lower;
        public int upper;
        public int score;

    }
}
