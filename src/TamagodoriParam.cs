/*
 * Parameter asset type for Tamagodori that adds no fields to its base.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu( menuName = "BRIMELIN/FieldAnimal/Data/TamagodoriParam" )]
    public class TamagodoriParam : FieldAnimalParamBase
    {
    }
}
