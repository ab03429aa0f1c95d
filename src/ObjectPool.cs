using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out objects by prefab name, reusing pooled ones before instantiating new ones.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool Instance { get; private set; }

    public GameObject[] prefabs;

    private readonly Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>An active object of that type, or null when no prefab has that name.</summary>
    public GameObject GetObjectForType(string objectType)
    {
        List<GameObject> pooled;
        if (pooledObjects.TryGetValue(objectType, out pooled) && pooled.Count > 0)
        {
            GameObject obj = pooled[pooled.Count - 1];
            pooled.RemoveAt(pooled.Count - 1);
            obj.SetActive(true);
            return obj;
        }

        foreach (GameObject prefab in prefabs)
        {
            if (prefab.name == objectType)
            {
                GameObject obj = Instantiate(prefab);
                obj.name = objectType;
                return obj;
            }
        }
        return null;
    }

    /// <summary>Deactivates the object and keeps it for reuse under its name.</summary>
    public void PoolObject(GameObject obj)
    {
        obj.SetActive(false);
        if (!pooledObjects.ContainsKey(obj.name))
            pooledObjects[obj.name] = new List<GameObject>();
        pooledObjects[obj.name].Add(obj);
    }
}
