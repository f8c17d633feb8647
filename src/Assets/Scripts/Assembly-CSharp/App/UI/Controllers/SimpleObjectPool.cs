using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SimpleObjectPool : MonoBehaviour 
{
    /// <summary>
    /// Reused last-in, first-out.
    /// </summary>
    private Stack<GameObject> inactiveInstances = new Stack<GameObject>();
    /// <summary>
    /// Must be set before the first GetObject that has to create an instance.
    /// </summary>
    public GameObject prefab;

    // Returns an available object from the pool OR a new instance, if all instances are active. 
    public GameObject GetObject()
    {
        GameObject spawnedObject;

        if(inactiveInstances.Count > 0)
        {
            // Grab the last (top) inactive instance.
            spawnedObject = inactiveInstances.Pop();
        }
        else
        {
            // Otherwise spawn a brand new instance expanding the pool.
            spawnedObject = GameObject.Instantiate(prefab);
            // Need a link back to the pool from the instance so we can return it later.

            spawnedObject.AddComponent<PooledObject>().pool = this;
        }
        // Activated both when reused and when newly created.
        spawnedObject.SetActive(true);
        return spawnedObject;
    }

    public void ReturnObject(GameObject toReturn)
    {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();
        // Objects without a PooledObject pointing to this pool are destroyed instead of pooled.
        if(pooledObject != null && pooledObject.pool == this)   // Object is from this pool.
        {
            toReturn.SetActive(false);

            inactiveInstances.Push(toReturn);
        }
        else
        {
            // Object was not from the pool, just destroy it instead.
            GameObject.Destroy(toReturn);
        }
    }
}
