/*
 * Creates amountToPool inactive copies of objectToPool at start and hands out the first inactive
 * one on request. Start then runs the opening enemy spawns and any saved-game load, so those
 * happen only after the pool exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler SharedInstance;
    public List<GameObject> pooledObjects;
    public GameObject objectToPool;
    public int amountToPool;

    void Awake()
    {
        SharedInstance = this;
    }

    void Start()
    {
        pooledObjects = new List<GameObject>();
        GameObject tmp;
        for (int i = 0; i < amountToPool; i++)
        {
            tmp = Instantiate(objectToPool);
            tmp.SetActive(false);
            pooledObjects.Add(tmp);
        }
        if (GameManager.Instance.tutorialCompleted == true)
        {
            EnemyManager.Instance.SpawnEnemies("down");
            EnemyManager.Instance.SpawnEnemies("left");
            EnemyManager.Instance.SpawnEnemies("right");
        }
        // Cleared after the opening spawns, whether or not they ran.
        EnemyManager.Instance.firstspawners = false;

        if (GameManager.Instance.DoLoadGame()) GameManager.Instance.LoadGame();
    }

    /// <summary>
    /// Returns null when every pooled object is active or destroyed; the pool never grows.
    /// </summary>
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (pooledObjects[i] != null && !pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }
        return null;
    }
}
