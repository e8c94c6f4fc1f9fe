/*
 * After an optional delay, moves the object in physics steps from the position it had when
 * enabled, by an offset interpolated from startRange to endRange over duration seconds.
 */
using UnityEngine;

public class MoveWithDuration : MonoBehaviour
{

    public float delay = 0f;

    float currentTime;

    public Vector3 startRange;
    public Vector3 endRange;
    public float duration;

    Vector3 startPosition;

    void OnEnable()
    {
        currentTime = 0f;
        startPosition = transform.position;
    }

    void FixedUpdate()
    {
        if (delay > 0f)
        {
        	delay -= Time.deltaTime;
        	return;
        }
        currentTime += Time.fixedDeltaTime;

        // For example, with duration 2, one second gives 0.5, the midpoint offset; from two
        // seconds on, the offset stays at endRange.
        float percentage = Mathf.Clamp01(currentTime / duration);

        Vector3 position = Vector3.Lerp(startRange, endRange, percentage);
        transform.position = startPosition + position;
    }

}
