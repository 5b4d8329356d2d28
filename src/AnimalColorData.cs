/*
 * Asset created from the editor menu that holds two prefab references, a model and a pick-up
 * model.
 */
using UnityEngine;

namespace BRIMELIN
{
    // ----------------------------------------------
    // 動物データ保持クラス.
    [CreateAssetMenu( menuName = "BRIMELIN/FieldAnimal/Data/AnimalColorData" )]
    public class AnimalColorData : ScriptableObject
    {
        public GameObject modelPrefab;
        public GameObject pickUpModelPrefab;
    }
}
