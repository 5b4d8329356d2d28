/*
 * Finds a ChairReference in the scene by name and packs its world position and rotation for
 * syncing, with the height set from a configured value.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// ChairReferenceの位置と回転に、ローカルのyと引数の高さを追加したものを
    /// Syncして使用するための情報クラス
    /// </summary>
    public class ChairReferenceSync : MonoBehaviour
    {
        [SerializeField] private float height = 0.0f;
        [SerializeField] private string referenceName = string.Empty;
        
        private string ReferenceName
        {
            // An empty referenceName falls back to this object's own name.
            get { return referenceName != string.Empty ? referenceName : name; }
        }

        public class SyncData
        {
            public Vector3 position = Vector3.zero;
            public Quaternion rotation = Quaternion.identity;
        }

        public SyncData GetSyncData()
        {
            SyncData data = null;
            // Only active ChairReference objects are searched. The first one with a matching name
            // wins, and null is returned if none match.
            var references = FindObjectsOfType<ChairReference>();
            foreach (ChairReference reference in references)
            {
                if (reference.name == ReferenceName)
                {
                    data = new SyncData();
                    data.position = reference.transform.position;
                    // The y is overwritten with height, not added to the reference's own y.
                    data.position.y = height;
                    data.rotation = reference.transform.rotation;
                    Debug.LogFormat("SyscTransform: {0}, {1}, {2}", reference.name, data.position, data.rotation.eulerAngles);
                    break;
                }
            }
            return data;
        }
    }
}
