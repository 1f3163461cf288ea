/*
 * Keeps reusable instances of one prefab in two lists, available and active. Awake pre-creates
 * startAmount objects, all inactive. GetObject activates one and moves it to the active list,
 * creating a new one when none are available. ReturnToPool moves an object back to the available
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public GameObject objectForPooling;
    public float startAmount;
    internal List<GameObject> availablePool;
    internal List<GameObject> activePool;
    public Transform container;
    public bool debug;

    void Awake()
    {
        FillPool();
    }

    internal void FillPool()
    {
        availablePool = new List<GameObject>();
        activePool = new List<GameObject>();

        // startAmount is a float, so the loop runs the ceiling of it, e.g. 2.5 creates three
        // objects.
        for (int i = 0; i < startAmount; i++)
        {
            CreateObject();
        }
    }

    internal GameObject CreateObject()
    {
        GameObject newObject = Instantiate(objectForPooling, container);
        // The suffix is the pool size before this object is added, so the first clone ends in
        // "_0".
        newObject.name = objectForPooling.name + "_" + (availablePool.Count + activePool.Count);

        newObject.SetActive(false);
        newObject.transform.localPosition = Vector3.zero;

        availablePool.Add(newObject);

        return newObject;
    }

    internal GameObject GetObject()
    {
        if(debug)
            Debug.Log("Return firework");

        GameObject instance = null;

        if (availablePool.Count > 0)
        {
            // The last entry is taken, so the most recently returned object is reused first.
            instance = availablePool[availablePool.Count - 1];
        }
        else
        {
            // CreateObject already puts the new object in availablePool, so the Remove below moves
            // it to the active list as usual.
            instance = CreateObject();
        }

        availablePool.Remove(instance);
        activePool.Add(instance);
        instance.SetActive(true);

        return instance;
    }

    internal void ReturnToPool(GameObject toReturn)
    {
        // Objects not in the active list are ignored, so returning the same object twice has no
        // effect.
        if (activePool.Contains(toReturn))
        {
            toReturn.transform.localPosition = Vector3.zero;
            activePool.Remove(toReturn);
            availablePool.Add(toReturn);
        }
    }
}
