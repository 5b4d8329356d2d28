/*
 * Empty ScriptableObject base that the Taketonbo, Tamagodori, Umineko and Watabou parameter assets
 * derive from.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldAnimalParamBase : ScriptableObject
    {
        public FieldAnimalParamBase() { }
    }
}
