/*
 * Maps names to groups of GameObjects set in the inspector and switches a whole group on or off by
 * name. GetObjectsFromKey does a linear search and returns the first pattern whose name matches,
 * so with duplicate names the later ones are never reached. An unknown name returns null, and
 * SetIsActive then does nothing.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class MenuUISetterBase : MonoBehaviour
    {
        [SerializeField]
        private MenuUIPattern[] uiPatterns;

        public void SetIsActive(string key, bool isActive)
        {
            GameObject[] objs = GetObjectsFromKey(key);
            if (objs == null) return;
            for (int i = 0; i < objs.Length; i++)
            {
                objs[i].SetActive(isActive);
            }
        }

        public GameObject[] GetObjectsFromKey(string key)
        {
            for (int i = 0; i < uiPatterns.Length; i++)
            {
                if (uiPatterns[i].patternName == key)
                {
                    return uiPatterns[i].objects;
                }
            }
            return null;
        }

        [Serializable]
        public struct MenuUIPattern
        {
            public string patternName;
            public GameObject[] objects;
        }
    }
}
