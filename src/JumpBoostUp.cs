/*
 * Pushes any rigidbody inside this trigger along the trigger's forward axis, on entry and on every
 * physics step it stays inside.
 */
using UnityEngine;

public class JumpBoostUp : MonoBehaviour {

    /// <summary>
    /// Private and unserialized, so it stays at ForceMode.Force, the enum's zero value.
    /// </summary>
    ForceMode mode;
    private float jumpBoost = 100f;
	void OnTriggerEnter(Collider collider)
    {
        var body = collider.GetComponent<Rigidbody>();

        if(body != null)
        {
            body.AddForce(transform.forward * jumpBoost, mode);
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        var body = collider.GetComponent<Rigidbody>();

        if (body != null)
        {
            body.AddForce(transform.forward * jumpBoost, mode);
        }
    } 

}//JumpBoostUp
