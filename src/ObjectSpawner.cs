/*
 * Copies prefab at the spawner's position every interval seconds and activates each copy; Remove
 * destroys only those copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float interval = 1f;

    private readonly List<GameObject> spawned = new List<GameObject>();
    private float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= interval)
        {
            // Subtracting keeps the remainder: with interval 2, elapsed 2.05 leaves 0.05. At most
            // one copy is made per frame.
            elapsed -= interval;
            Spawn();
        }
    }

    private void Spawn()
    {
        GameObject copy = (GameObject)Instantiate(prefab);
        copy.transform.position = transform.position;
        NGUITools.SetActive(copy, true);
        spawned.Add(copy);
    }

    /// <summary>
    /// Destroys the object only when it is one of this spawner's copies.
    /// </summary>
    public void Remove(GameObject obj)
    {
        if (spawned.Remove(obj))
        {
            Destroy(obj);
        }
    }
}
