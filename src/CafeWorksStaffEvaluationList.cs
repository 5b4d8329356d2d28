/*
 * Asset list of CafeWorksEvaluation entries. Find returns the first entry whose inclusive
 * lower..upper range holds the value (e.g. 5 in 0..9), and falls back to the first entry when none
 * matches.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CafeWorksStaffEvaluationList")]
    public class CafeWorksStaffEvaluationList : ImportableObjectList<CafeWorksEvaluation>
    {
        public CafeWorksEvaluation Find(int value)
        {
            foreach (var elem in list)
            {
                if (elem.lower <= value && value <= elem.upper)
                {
                    return elem;
                }
            }

            return list[0];
        }
    }
}
