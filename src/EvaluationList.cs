/*
 * Editor-created asset list of Evaluation entries; it adds nothing to ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/EvaluationList")]
    public class EvaluationList : ImportableObjectList<Evaluation>
    {
    }
}
