/*
 * Sets the global time scale and scales the 0.02 physics step with it, so 0.5 gives 0.01.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TimeScaler : MonoBehaviour
{
    public float timeScale;

    public void ApplyTime()
    {
        Time.timeScale = timeScale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
}
