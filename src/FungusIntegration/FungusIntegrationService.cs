/*
 * Static helpers that build the display names used in command summaries. Each returns 'None' for a
 * missing object. Otherwise it prefixes the immediate parent's name with a dot, so a child 'Face'
 * under 'Body' reads 'Body.Face'. Only one level of parent is ever included.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    public class FungusIntegrationService
    {
        public static string GetMonoBehaviourName(MonoBehaviour monoBehaviour)
        {
            string name = "None";
            // Unity's bool conversion also treats a destroyed component as missing, which gives
            // 'None'.
            if (monoBehaviour)
            {
                if (monoBehaviour.transform.parent != null)
                {
                    name = monoBehaviour.transform.parent.name + "." + monoBehaviour.name;
                }
                else
                {
                    name = monoBehaviour.name;
                }
            }
            return name;
        }

        public static string GetTransfromName(Transform point)
        {
            string name = "None";
            if (point)
            {
                if (point.parent != null)
                {
                    name = point.parent.name + "." + point.name;
                }
                else
                {
                    name = point.name;
                }
            }
            return name;
        }

        public static string GetObjectName(GameObjectData data)
        {
            if(data.Value == null)
            {
                return "None";
            }

            string name = "None";
            GameObject objectValue = data.Value;

            if (objectValue.transform.parent != null)
            {
                name = objectValue.transform.parent.name + "." + objectValue.name;
            }
            else
            {
                name = objectValue.name;
            }

            // A ConversationActor with a bound character adds its importName in brackets, as in
            // 'Body.Face(x)'; without either, the plain name is returned.
            ConversationActor actor = objectValue.GetComponent<ConversationActor>();
            if (actor == null)
            {
                return name;
            }

            if (actor.character == null)
            {
                return name;
            }

            return name + "(" + actor.character.importName + ")";
        }

        /// <summary>
        /// Unlike the object helpers, this returns only the character's importName, with no parent
        /// prefix.
        /// </summary>
        public static string GetCharacterName(Character character)
        {
            if(character == null)
            {
                return "None";
            }

            return character.importName;
        }

    }
}
