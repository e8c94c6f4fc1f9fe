/*
 * Switches the boot screen's root on and off, raises its logo and writes its three labels. All the
 * work happens synchronously. Each promise method still returns an already resolved uPromise, so
 * callers can chain it with other promise steps.
 */
using UnityEngine;
using UnityEngine.UI;
using uPromise;

/// <summary>
/// The boot loading screen: shown and hidden through promises that resolve at once, with log,
/// version and PlayFab id labels.
/// </summary>
public class LoadingSceneRoot : MonoBehaviour
{
    [SerializeField] private GameObject root;
    [SerializeField] private RectTransform logo;
    [SerializeField] private float logoRise = 200f;
    [SerializeField] private Text logText;
    [SerializeField] private Text versionText;
    [SerializeField] private Text playFabIDText;

    public Promise ShowPromise()
    {
        root.SetActive(true);
        return Resolved();
    }

    public Promise HidePromise()
    {
        root.SetActive(false);
        return Resolved();
    }

    public Promise MoveUpLogo()
    {
        // The offset adds up on each call. With logoRise 200, two calls raise the logo by 400.
        logo.localPosition += Vector3.up * logoRise;
        return Resolved();
    }

    public void SetLog(string log)
    {
        logText.text = log;
    }

    public void SetGameVersion(string version)
    {
        versionText.text = version;
    }

    public void SetPlayFabID(string playFabID)
    {
        playFabIDText.text = playFabID;
    }

    /// <summary>
    /// Creates a Deferred, resolves it without a value and returns its promise.
    /// </summary>
    static Promise Resolved()
    {
        Deferred deferred = new Deferred();
        deferred.Resolve();
        return deferred.Promise;
    }
}
