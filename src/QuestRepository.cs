/*
 * Singleton that holds the serialized quest list and returns that same list, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class QuestRepository : SingletonMonoBehaviour<QuestRepository>
    {
        public List<Quest> GetList()
        {
            return quests;
        }

        [SerializeField]
        List<Quest> quests;
    }
}
