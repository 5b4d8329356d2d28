/*
 * Editor-created asset list of EvaluationBonus entries; it adds nothing to ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/EvaluationBonusList")]
    public class EvaluationBonusList : ImportableObjectList<EvaluationBonus>
    {
    }
}
