/*
 * When an object enters this trigger and its tag is in tagsToDestroy, it is passed to the
 * spawner's Remove; other objects are left alone.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ObjectDestroyer : MonoBehaviour
{
    public List<string> tagsToDestroy;
    public ObjectSpawner spawner;

    private void HandleTrigger(Collider col)
    {
        if (tagsToDestroy.Contains(col.gameObject.tag))
        {
            spawner.Remove(col.gameObject);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        HandleTrigger(col);
    }
}
