/*
 * Maps a score to the evaluation whose inclusive lower-to-upper range contains it, falling back to
 * the first entry when none matches.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CafeWorksTotalEvaluationList")]
    public class CafeWorksTotalEvaluationList : ImportableObjectList<CafeWorksEvaluation>
    {
        public CafeWorksEvaluation Find(int score)
        {
            foreach (var elem in list)
            {
                // Both bounds are inclusive, and the earliest matching entry wins if ranges
                // overlap.
                if (elem.lower <= score && score <= elem.upper)
                {
                    return elem;
                }
            }

            return list[0];
        }
    }
}
