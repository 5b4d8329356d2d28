/*
 * Instantiates a dish and a plate once, as children of this object, using the serialized default
 * prefabs for any null argument, and exposes the created instances and whether they exist.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 料理と皿を表示する。
    /// </summary>
    public class DishPlate : MonoBehaviour
    {
        /// <summary>
        /// デフォルトの料理プレハブ
        /// </summary>
        [SerializeField]
        private GameObject defaultDishPrefab;

        /// <summary>
        /// デフォルトの皿プレハブ
        /// </summary>
        [SerializeField]
        private GameObject defaultPlatePrefab;

        /// <summary>
        /// 料理のGameObject
        /// </summary>
        private GameObject dishObj;

        public GameObject DishObj
        {
            get { return dishObj; }
        }

        /// <summary>
        /// 皿のGameObject
        /// </summary>
        private GameObject plateObj;

        public GameObject PlateObj
        {
            get { return plateObj; }
        }

        /// <summary>
        /// プレハブのサブオブジェクトが生成済みならtrue
        /// </summary>
        private bool isSpawnedPrefabs;

        public bool IsSpawnedPrefabs
        {
            get { return isSpawnedPrefabs; }
        }

        /// <summary>
        /// 料理と皿を生成する。未指定の場合はデフォルトのプレハブを使う。
        /// </summary>
        public void SpawnDishPlate(GameObject dish, GameObject plate)
        {
            // Calls after the first spawn are ignored, so this method never replaces an existing
            // dish or plate.
            if (IsSpawnedPrefabs)
            {
                return;
            }

            if (dish == null)
            {
                dish = defaultDishPrefab;
            }

            if (plate == null)
            {
                plate = defaultPlatePrefab;
            }

            // Passing false for worldPositionStays places both at their prefab local offsets under
            // this transform.
            dishObj = Instantiate(dish, this.transform, false);
            plateObj = Instantiate(plate, this.transform, false);
            isSpawnedPrefabs = true;
        }
    }
}
