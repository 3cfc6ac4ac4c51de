/*
 * Rigidbody shape that can be pushed in a random direction, stopped, or returned to its local
 * start position. All three need Start to have cached the body and the position first.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RectShape : MonoBehaviour
{
    private Rigidbody body;
    private Vector3 initialPosition;

    public float pushSpeed = 0.1f;

    void Init()
    {
        body = this.GetComponent<Rigidbody>();
        initialPosition = this.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ResetPosition()
    {
        this.transform.localPosition = initialPosition;
    }

    public void GiveAPush()
    {
        // insideUnitCircle gives an x-y direction with z zero, so after normalizing, the speed
        // equals pushSpeed.
        body.velocity = Random.insideUnitCircle.normalized * pushSpeed;
    }

    public void StopMoving()
    {
        body.velocity = Vector3.zero;
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }
}
