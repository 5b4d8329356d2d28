/*
 * Pools GameObject instances per prefab so they are reused instead of instantiated and destroyed
 * each time. ObjectPoolManager keeps a static dictionary from prefab to ObjectPool plus a root
 * object that persists across scenes. Create or Preload must run for a prefab before Spawn, and
 * Despawn returns an instance through the ObjectPoolReference attached when it was instantiated.
 * Each ObjectPool queues inactive instances and instantiates a new one only when the queue is
 * empty. Editor-only counters track other objects by name.
 */
using UnityEngine;
using System.Collections.Generic;


namespace BRIMELIN
{
    public class ObjectPool
    {
        /// <summary>
        /// Inactive instances ready for reuse; null after Cleanup, which makes Spawn and Despawn
        /// stop pooling.
        /// </summary>
        Queue<GameObject> objects;
        GameObject prefab;
        /// <summary>
        /// Count of instances this pool has instantiated, reported as Reserved.
        /// </summary>
        int id;


        public string Name { get { return this.prefab.name; } }
        public int Reserved { get { return this.id; } }
        public int Used
        {
            get
            {
                // In use is created minus queued: with 5 created and 2 queued, Used is 3.
                int n = (this.objects == null) ? 0 : this.objects.Count;
                return this.Reserved - n;
            }
        }


        public ObjectPool(GameObject prefab, int size)
        {
            this.prefab = prefab;
            // The size only sets the queue's initial capacity; no instances are created here.
            this.objects = new Queue<GameObject>(size);
        }

        public void Cleanup()
        {
            if (this.objects != null)
            {
                // Only queued instances are destroyed; instances still spawned stay in the scene,
                // and a later Despawn of one of them destroys it because the queue is gone.
                foreach (var o in this.objects)
                {
                    GameObject.Destroy(o);
                }
                this.objects.Clear();
                this.objects = null;
            }
            this.prefab = null;
            this.id = 0;
        }

        public GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent)
        {
            if (this.objects == null)
            {
                Debug.LogError("ObjectPool.Spawn: objects is null.");
                return null;
            }
            GameObject obj = null;
            // もう在庫切れ
            if (this.objects.Count == 0)
            {
                // 在庫追加
                obj = GameObject.Instantiate(this.prefab, position, rotation) as GameObject;
                // Instantiate sets a world position and rotation, but both are overwritten as
                // local values below after reparenting.
                obj.transform.localScale = this.prefab.transform.localScale;
                // The reference lets ObjectPoolManager.Despawn find the owning pool from the
                // instance alone.
                obj.AddComponent<ObjectPoolReference>().pool = this;

                this.id++;
            }
            else
            {
                // 在庫から出す
                obj = this.objects.Dequeue();
                // A queued instance destroyed elsewhere is skipped, and the recursive call takes
                // the next one or instantiates a new one.
                if (obj == null)
                {
                    return this.Spawn(position, rotation, parent);
                }
            }
            obj.SetActive(true);
            // Without a parent the instance goes under the pool root, so the position and rotation
            // are relative to it.
            obj.transform.parent = (parent != null) ? parent : ObjectPoolManager.PoolRootTransform();
            obj.transform.localPosition = position;
            obj.transform.localRotation = rotation;
            obj.layer = prefab.layer;

            return obj;
        }

        public void Despawn(GameObject obj)
        {
            if (this.objects == null)
            {
                Debug.LogError("ObjectPool.Despawn: objects is null.: " + Time.frameCount);
                if (obj != null)
                {
                    GameObject.Destroy(obj);
                }
                return;
            }
            if (obj == null)
            {
                Debug.LogError("ObjectPool.Despawn: obj is null.");
                return;
            }
            // Returned instances are parked under the pool root and deactivated until the next
            // Spawn.
            obj.transform.parent = ObjectPoolManager.PoolRootTransform();
            obj.SetActive(false);

            this.objects.Enqueue(obj);
        }
    }

    public class ObjectPoolManager
    {
        public const int DefaultPoolSize = 16;
        static GameObject poolRootObj;
        static Dictionary<GameObject, ObjectPool> pools;

        /// <summary>
        /// The Conditional attribute removes calls to this method outside the editor, so these
        /// counters cost nothing in builds.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void AddCountOtherObject(string name)
        {
            if (otherInfos == null)
            {
                otherInfos = new Dictionary<string, int>();
                otherMaxInfos = new Dictionary<string, int>();
            }
            if (!otherInfos.ContainsKey(name))
            {
                otherInfos.Add(name, 0);
                otherMaxInfos.Add(name, 0);
            }
            // Keeps a current count and the highest count ever reached for each name.
            otherInfos[name] += 1;
            if (otherMaxInfos[name] < otherInfos[name])
            {
                otherMaxInfos[name] = otherInfos[name];
            }
        }
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void RemoveCountOtherObject(string name)
        {
            if (otherInfos == null)
            {
                return;
            }
            if (!otherInfos.ContainsKey(name))
            {
                return;
            }
            // Names never added are ignored.
            otherInfos[name] -= 1;
        }
        static Dictionary<string, int> otherInfos;
        static Dictionary<string, int> otherMaxInfos;

        public static Transform PoolRootTransform()
        {
            return (poolRootObj != null) ? poolRootObj.transform : null;
        }

        public static void Create(GameObject prefab, int size = DefaultPoolSize)
        {
            if (poolRootObj == null)
            {
                // The root persists across scene loads and also carries an ObjectPoolScheduler.
                poolRootObj = new GameObject();
                poolRootObj.name = "ObjectPool";
                poolRootObj.AddComponent<ObjectPoolScheduler>();
                GameObject.DontDestroyOnLoad(poolRootObj);
            }
            if (pools == null)
            {
                pools = new Dictionary<GameObject, ObjectPool>();
            }
            // A prefab that already has a pool keeps it, and the size of the later call is
            // ignored.
            if (prefab != null && !pools.ContainsKey(prefab))
            {
                pools[prefab] = new ObjectPool(prefab, size);
            }
        }
        /// <summary>
        /// Clears the pools but keeps the root object, so Create can build new pools under the same
        /// root.
        /// </summary>
        public static void Cleanup()
        {
            if (pools != null)
            {
                foreach (var pool in pools.Values)
                {
                    pool.Cleanup();
                }
                pools.Clear();
                pools = null;
            }
        }
        public static void Destory()
        {
            // Pools are cleaned first, then the root object is destroyed.
            Cleanup();
            if (poolRootObj != null)
            {
                GameObject.Destroy(poolRootObj);
                poolRootObj = null;
            }
        }

        public static void Preload(GameObject prefab, int size = DefaultPoolSize)
        {
            if (prefab == null)
            {
                return;
            }
            // A prefab that already has a pool is not preloaded again.
            if (pools != null && pools.ContainsKey(prefab))
            {
                return;
            }

            Create(prefab, size);
            // All instances are spawned before any is despawned, so each Spawn instantiates; size
            // 16 leaves 16 queued with Reserved 16.
            var tempArray = new GameObject[size];
            for (int i = 0; i < size; ++i)
            {
                tempArray[i] = Spawn(prefab, Vector3.zero, Quaternion.identity, poolRootObj.transform);
            }
            for (int i = 0; i < size; ++i)
            {
                Despawn(tempArray[i]);
            }
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            // Without a root, null is returned; a prefab with no pool throws from the dictionary
            // lookup.
            if (poolRootObj == null)
            {
                return null;
            }
            return pools[prefab].Spawn(position, rotation, parent);
        }

        public static void Despawn(GameObject obj)
        {
            if (poolRootObj == null)
            {
                return;
            }
            // Objects without an ObjectPoolReference were not made by a pool, so they are logged
            // and destroyed.
            var reference = obj.GetComponent<ObjectPoolReference>();
            if (reference != null)
            {
                reference.pool.Despawn(obj);
            }
            else
            {
                Debug.LogErrorFormat("'{0}' is not pool object.", obj.name);
                GameObject.Destroy(obj);
            }
        }

        public static void DrawPoolsInfo()
        {
            if (pools != null)
            {
                foreach (var pool in pools)
                {
                    var filledPool = pool.Value;
                    // One line per pool as name, used and reserved, such as 3/5 when 3 of 5
                    // created instances are out.
                    GUILayout.Label(string.Format("{0}: {1}/{2}", filledPool.Name, filledPool.Used, filledPool.Reserved));
                }
            }
        }
    }

    /// <summary>
    /// Added to each instance when ObjectPool instantiates it, linking the instance back to its
    /// pool.
    /// </summary>
    public class ObjectPoolReference : MonoBehaviour
    {
        public ObjectPool pool;
    }
}
