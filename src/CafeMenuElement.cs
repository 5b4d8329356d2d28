/*
 * Holds one list cell that spawns either an empty placeholder or a recipe item prefab as its
 * child. Only the recipe item is searched for CafeMenuRecipeDetail, so RecipeDetail stays null for
 * empty cells.
 */
using UnityEngine;

namespace BRIMELIN
{

    public class CafeMenuElement : MonoBehaviour
    {
        [SerializeField]
        GameObject listItemPrefab;
        [SerializeField]
        GameObject emptyPrefab;

        GameObject spawnObj;
        CafeMenuRecipeDetail recipeDetail;

        public GameObject SpawnObj { get { return this.spawnObj; } }
        public CafeMenuRecipeDetail RecipeDetail { get { return this.recipeDetail; } }

        public void Create(bool isEmpty)
        {
            var prefab = isEmpty ? emptyPrefab : listItemPrefab;
            spawnObj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            Transform listTransform = base.transform;
            // Passing false keeps the prefab's local layout under the cell.
            spawnObj.transform.SetParent(listTransform, false);

            if (!isEmpty)
            {
                recipeDetail = spawnObj.GetComponent<CafeMenuRecipeDetail>();
            }
        }
    }

}
