/*
 * Builds menu preview models from prefabs and puts them under this object so that only the camera
 * assigned here renders them. CreateModelFromID looks up a prefab by name and passes it to
 * CreateModel. CreateModel clones the prefab, swaps in a MobSpawner's product when the clone has
 * one, then places and parents the model. It also moves every child renderer onto the configured
 * layer. Show and Hide switch that camera's GameObject on and off.
 */
namespace BRIMELIN
{
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    public class MenuModelRender : MonoBehaviour
    {
        [SerializeField]
        private Camera modelCamera;

        [SerializeField]
        private GameObject[] modelPrefab;

        [SerializeField]
        private string layerMaskName = "MenuModel";

        public Camera ModelCamera
        {
            get
            {
                return modelCamera;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "CreateModel")]
        public GameObject CreateModel(GameObject prefab, Vector3 pos, bool isLocal = true, bool isDirectionFoward = true)
        {
            if (prefab == null)
            {
                return null;
            }

            GameObject model = Instantiate(prefab);
            MobSpawner spawner = model.GetComponent<MobSpawner>();
            if (spawner)
            {
                // From here on the spawned object is the model that is placed, layered and
                // returned, not the clone.
                model = spawner.Spawn();
            }

            if (isLocal)
            {
                model.transform.localPosition = pos;
            }
            else
            {
                model.transform.position = pos;
            }

            model.transform.localRotation = isDirectionFoward ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;
            model.transform.SetParent(gameObject.transform, !isLocal);
            Renderer[] renderer = model.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderer.Length; i++)
            {
                renderer[i].gameObject.layer = LayerMask.NameToLayer(this.layerMaskName);
            }

            // Only the first Animator found is changed. While paused it runs on unscaled time, so
            // it still animates when Time.timeScale is stopped.
            Animator animator = model.GetComponentInChildren<Animator>();
            if (PauseManager.IsPaused && animator != null)
            {
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }

            return model;
        }

        public GameObject CreateModelFromID(string characterID, Vector3 pos)
        {
            GameObject prefab = GetModel(characterID);
            GameObject createdModel = CreateModel(prefab, pos);
            return createdModel;
        }

        public void Show()
        {
            modelCamera.gameObject.SetActive(true);
        }

        public void Hide()
        {
            modelCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Linear search for the first prefab whose name equals the ID exactly. It returns null
        /// when none matches, so CreateModelFromID then returns null as well.
        /// </summary>
        private GameObject GetModel(string charaID)
        {
            for (int i = 0; i < modelPrefab.Length; i++)
            {
                if (modelPrefab[i].name == charaID)
                {
                    return modelPrefab[i];
                }
            }

            return null;
        }
    }
}
