/*
 * Holds the object at a stored world rotation, taken in Awake and reapplied on every Update, so
 * any rotation change from elsewhere is undone each frame.
 */
using UnityEngine;

public class RotationFree : MonoBehaviour
{
    private Quaternion fixedRotation;

    void SaveRotation()
    {
        fixedRotation = this.transform.rotation;
    }

    void ApplyRotation()
    {
        this.transform.rotation = fixedRotation;
    }

    public void SetDirection(Vector3 direction)
    {
        // Keeps forward along world z and turns the object's up axis toward direction.
        fixedRotation = Quaternion.LookRotation(Vector3.forward, direction);
    }

    void Awake()
    {
        SaveRotation();
    }

    void Update()
    {
        ApplyRotation();
    }
}
