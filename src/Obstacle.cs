using UnityEngine;

/// <summary>
/// Marks a collider as deadly to a boat whose own collider (the one on the Boat's GameObject,
/// not its collectors or paddles) touches it; the type gives the run's failure reason. River
/// banks use ObstacleType.Land.
/// </summary>
public class Obstacle : MonoBehaviour
{
    public ObstacleType type;

    void OnTriggerEnter(Collider other)
    {
        Boat boat = other.GetComponent<Boat>();
        if (boat != null)
        {
            boat.HitObstacle(type);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        OnTriggerEnter(collision.collider);
    }
}
