/*
 * Invokes a UnityEvent after waitTime seconds, in scaled or real time, and offers a separate reset
 * event that fires at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class DelayedEvent : MonoBehaviour {
    public float waitTime;
    public bool realTime;
    public UnityEvent delayedEvent, resetEvent;

    Coroutine waitRoutine;

    public void PlayEvent() {
        // Stops any pending wait, so repeated calls restart the timer and only one delayed invoke
        // stays queued.
        if(waitRoutine != null) {
            StopCoroutine(waitRoutine);
        }
        waitRoutine = StartCoroutine(WaitRoutine(waitTime));
    }

    IEnumerator WaitRoutine(float waitDuration) {
        if(realTime) {
            yield return new WaitForSecondsRealtime(waitDuration);
        } else {
            yield return new WaitForSeconds(waitDuration);
        }

        if(delayedEvent != null) {
            delayedEvent.Invoke();
        }
    }

    public void OnReset() {
        if(resetEvent != null) {
            resetEvent.Invoke();
        }
    }
}
