/*
 * Marks a spawned object with the QuestNpc asset it came from.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class QuestNpcEntity : MonoBehaviour
    {
        public QuestNpc questNpc;
    }
}
