using UnityEngine;

/// <summary>A spinner that is visible only while loading.</summary>
public class LoadingSpinner : MonoBehaviour
{
    public void StartLoading()
    {
        gameObject.SetActive(true);
    }

    public void StopLoading()
    {
        gameObject.SetActive(false);
    }
}
