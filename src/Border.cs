/*
 * Reverses one velocity component of tagged rigidbodies entering this trigger, mirroring them off
 * the border: Horizontal flips y and Vertical flips x.
 */
using UnityEngine;

public class Border : MonoBehaviour
{
    public enum BorderType
    {
        Horizontal,
        Vertical,
    }

	public BorderType borderType = BorderType.Horizontal;
    public string tagToCheck;

    void Start()
    {

    }

    void Update()
    {

    }

    private void ReflectVelocity(Collider col)
    {
		if(col.gameObject.tag == tagToCheck)
		{
			Rigidbody rigibody = col.gameObject.GetComponent<Rigidbody>();
			
			if(rigibody != null)
			{
				// Vector3 is a struct, so the flipped copy has to be written back to the body. For
				// example, with Horizontal, a velocity of (3, -2, 0) becomes (3, 2, 0).
				Vector3 tmpVel = rigibody.velocity;
				
				switch(borderType)
				{
				case BorderType.Horizontal:
					tmpVel.Set(tmpVel.x, -tmpVel.y, tmpVel.z);
					break;
				case BorderType.Vertical:
					tmpVel.Set(-tmpVel.x, tmpVel.y, tmpVel.z);
					break;
				}
			
				rigibody.velocity = tmpVel;
			}
		}
	}

    void OnTriggerEnter(Collider col)
    {
        ReflectVelocity(col);
    }
}
