/*
 * Handles player triggers through GameManager, either ending the game or collecting a coin. It can
 * also restore the saved start position and hide the dead-state object.
 */
using UnityEngine;
using Framework;

public class Player : MonoBehaviour
{
    public GameObject deadGameObject;

    private Vector3 initialPosition;

    void SaveInitialPosition()
    {
        initialPosition = this.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void HandleTrigger(Collider col)
    {
        // An "unconsumable" tag plays the explosion before GameOver, a "consumable" tag passes the
        // touched object to GetCoin, and any other tag is ignored.
        if(col.gameObject.tag == "unconsumable")
		{
           Explode();

           UnitySingleton<GameManager>.Instance.GameOver();
		}

        else if(col.gameObject.tag == "consumable")
		{
			UnitySingleton<GameManager>.Instance.GetCoin(col.gameObject);
		}
    }

    public void Explode()
    {
        NGUITools.SetActive(deadGameObject.gameObject, true);
        UnitySingleton<GameManager>.Instance.PlaySound("hit");
    }

    public void ResetAppreance()
    {
        NGUITools.SetActive(deadGameObject.gameObject, false);
    }

    public void ResetPosition()
    {
        this.transform.localPosition = initialPosition;
    }

    public void GetCloseTo(Vector3 targetPosition, float percentage)
    {
        // Moves the given fraction of the remaining world-space distance. For example, percentage
        // 0.25 from (0,0,0) toward (4,0,0) lands at (1,0,0). Lerp clamps the fraction, so repeated
        // calls approach the target without passing it.
        this.transform.position = Vector3.Lerp(this.transform.position, targetPosition, percentage);
    }

    // Use this for initialization
    void Start()
    {
        SaveInitialPosition();
    }

    void OnTriggerEnter(Collider col)
    {
        HandleTrigger(col);
    }
}
