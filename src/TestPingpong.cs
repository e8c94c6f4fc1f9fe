/*
 * Moves the object forward along z at speed, wrapping z back into 0 to zRange, while x swings
 * between -sideSpeed and sideSpeed. The update and fixedUpdate flags choose which loop moves it,
 * and with both set it moves in both.
 */
using UnityEngine;

public class TestPingpong : MonoBehaviour
{
    public float speed = 1;
    public float sideSpeed = 2;
    public float zRange;
   public bool update;
   public bool fixedUpdate;

    void Update()
    {
        if(update)
        {
            Vector3 newPosition = transform.position + new Vector3(0, 0, 1) * speed * Time.deltaTime;
            newPosition.z = Mathf.Repeat(newPosition.z, zRange);

            // x follows Time.fixedTime, which changes only at physics steps, so in Update the
            // sideways motion advances in steps.
            newPosition.x = Mathf.Sin(Time.fixedTime) * sideSpeed;

            transform.position = newPosition;
        }
    }

    private void FixedUpdate()
    {
        if(fixedUpdate)
        {
            Vector3 newPosition = transform.position + new Vector3(0, 0, 1) * speed * Time.fixedDeltaTime;
            newPosition.z = Mathf.Repeat(newPosition.z, zRange);

            newPosition.x = Mathf.Sin(Time.fixedTime) * sideSpeed;

            transform.position = newPosition;

        }
    }
}
