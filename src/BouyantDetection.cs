using UnityEngine;

public class BouyantDetection : MonoBehaviour {

    public BouyantDetection() { }
    /// <summary>
    /// OnTriggerEnter is called when the Collider other enters the trigger.
    /// </summary>
    /// <param name="other">The other Collider involved in this collision.</param>
    public void OnTriggerEnter(Collider other)
    {
        CustomBuoyancy bouyancy = other.GetComponent<CustomBuoyancy>();
        if(bouyancy != null)
        {
            // Floating is switched on only when the object first enters this trigger.
            bouyancy.enabled = true;
            // Mass is set both before and after RecalculateForces so the forces are computed with
            // 50 and the body ends at 50.
            bouyancy.bouyancyRigidbody.mass = 50f;
            bouyancy.RecalculateForces();
            bouyancy.bouyancyRigidbody.mass = 50f;
        }
        else
        {
            Rigidbody r = other.GetComponent<Rigidbody>();
            if(r != null)
            {
                // Objects without buoyancy get a lighter fixed mass on entry instead.
                r.mass = 10f;
            }
        }
    }
}
