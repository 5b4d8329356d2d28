/*
 * Defines Personality, an importable data asset holding a conversation block name, and
 * PersonalityList, which lists them.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Personality")]
    public class Personality : ImportableObjectBase
    {
        public string conversationBlockName;
    }

    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/PersonalityList")]
    public class PersonalityList : ImportableObjectList<Personality>
    {

    }
}
