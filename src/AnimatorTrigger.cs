/*
 * Fires the "Play" or "Reset" trigger on the attached Animator when Play or ResetTrigger is
 * called, fetching the Animator once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorTrigger : MonoBehaviour
{
    private const string PLAY_TRIGGER = "Play";
    private const string RESET_TRIGGER = "Reset";

    private Animator animator;
    
    void Start() {
        animator = GetComponent<Animator>();
    }

    public void Play() {
        // Fetching the Animator here as well means a call made before Start still finds it.
        if (animator == null) animator = GetComponent<Animator>();    
        animator.SetTrigger(PLAY_TRIGGER);
    }

    public void ResetTrigger() {
        if (animator == null) animator = GetComponent<Animator>();    
        animator.SetTrigger(RESET_TRIGGER);
    }   
}
