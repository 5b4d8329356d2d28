/*
 * Editor-creatable asset type specialising ImportableObjectList for Character, with no members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CharacterList")]
    public class CharacterList : ImportableObjectList<Character>
    {
    }
}
