/*
 * Reuses inactive GameObjects instead of instantiating new ones. GetPooledObject returns the first
 * inactive, non-destroyed entry in list order. If every entry is in use, it creates a new instance
 * under poolParent, but only when the pool may grow. CreatePool keeps one pool per key inside
 * ObjectManager and attaches each new pool as a component on that manager's GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolveTec
{
    public class ObjectPooler: MonoBehaviour
    {
        public GameObject pooledObject;
        public bool canGrow = false;
        public Transform poolParent;
        public List<GameObject> pooledObjects;


        public GameObject GetPooledObject()
        {
            for (int i = 0; i < pooledObjects.Count; i++)
            {
                // Destroyed entries compare equal to null and are skipped. The returned object is
                // still inactive, so the caller must activate it, or the next call will hand out
                // the same object.
                if (pooledObjects[i] != null && !pooledObjects[i].activeInHierarchy)
                {
                    return pooledObjects[i];
                }
            }

            // A pool that cannot grow, or that has no prefab, returns null when every object is
            // active.
            if (canGrow)
            {
                if (pooledObject == null)
                {
                    return null;
                }
                GameObject newObject  = Instantiate(pooledObject, poolParent);
                pooledObjects.Add(newObject);
                return newObject;
            }

            return null;
        }

        public static ObjectPooler CreatePool(GameObject obj, string key, Transform poolParent = null, bool canGrow = true)
        {
            // A key that is already registered returns the existing pool, and the obj, poolParent
            // and canGrow arguments from this call are ignored.
            if (!ObjectManager.Instance.ObjectPools.ContainsKey(key))
            {
                var newPool = ObjectManager.Instance.gameObject.AddComponent<ObjectPooler>();
                newPool.pooledObject = obj;
                newPool.canGrow = canGrow;
                newPool.poolParent = poolParent;
                newPool.pooledObjects = new List<GameObject>();

                ObjectManager.Instance.ObjectPools.Add(key, newPool);

                return newPool;
            } else
            {

                return ObjectManager.Instance.ObjectPools[key];
                }
        }
    }
}
