/*
 * Picks the score band for a value.
 */
namespace BRIMELIN
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CafeWorksPlayerEvaluationList")]
    public class CafeWorksPlayerEvaluationList : ImportableObjectList<CafeWorksEvaluation>
    {
        public CafeWorksEvaluation Find(int value)
        {
            foreach (var e in list)
            {
                // Bounds are inclusive, and the first band in list order that contains the value
                // wins.
                if (e.lower <= value && value <= e.upper)
                {
                    return e;
                }
            }

            // A value outside every band falls back to the first entry.
            return list[0];
        }
    }
}
