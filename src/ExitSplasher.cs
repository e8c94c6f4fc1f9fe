/*
 * Holds an exit-effect name and a flag that defaults to true.
 */
using UnityEngine;

public class ExitSplasher : MonoBehaviour {

    public string exitSplashEffect;
    public bool exitSplash = true;

    public ExitSplasher() { }
}
