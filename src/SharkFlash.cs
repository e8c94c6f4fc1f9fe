/*
 * Fades the alpha of a UI Image in response to ChaseEvents. Start begins a repeating pulse,
 * Chasing updates the pulse peak and the blend factor, and End fades out over 1.5 seconds.
 * PulseCoroutine and LerpToZero are started and stopped by name, while PlayLoop and StopLoop run a
 * separate sine-driven loop through flashRoutine. Every alpha change goes through UpdateColor,
 * which keeps the image's RGB.
 */
using Lanretor.Events;
using Lanretor.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SharkFlash : MonoBehaviour
{
    /// <summary>
    /// Handle for the loop or fade started through PlayLoop or StopLoop, so that StopLoop can
    /// cancel it.
    /// </summary>
    private Coroutine flashRoutine;
    private Image image;
    private Color targetColor;
    public float zeroSpeed = 2f;

    [Range(0, 10)]
    public float speedScale1;
    [Range(0, 10)]
    public float speedScale2;

    [Range(0, 1)]
    public float lerp;

    bool bIsPulsing;
    /// <summary>
    /// Peak alpha of each pulse and starting alpha of the fade-out; each new Start resets it to
    /// 0.5.
    /// </summary>
    float vignetteAlpha;

    private void Start()
    {
        image = GetComponent<Image>();
    }

    void OnEnable()
    {
        EventManager.Instance.AddListener<ChaseEvent>(DidReceiveEvent);
    }

    void OnDisable()
    {
        var eventManager = EventManager.Instance;

        if (eventManager != null)
            eventManager.RemoveListener<ChaseEvent>(DidReceiveEvent);
        // Disabling stops the pulse coroutine, so the next Start must be free to begin it again.
        bIsPulsing = false;
    }

    void DidReceiveEvent(ChaseEvent chaseEvent)
    {
        if (chaseEvent.chaseState == ChaseEvent.ChaseState.Start)
        {
            // Guards against starting a second pulse on a repeated Start.
            if (bIsPulsing == false)
            {
                vignetteAlpha = 0.5f;
                bIsPulsing = true;
                // A fade still running from the last End would fight the pulse over the alpha.
                StopCoroutine("LerpToZero");
                StartCoroutine("PulseCoroutine");
            }
        }
        else if (chaseEvent.chaseState == ChaseEvent.ChaseState.End)
        {
            // End the flash effect
            // Rezero the color
            bIsPulsing = false;
            StopCoroutine("PulseCoroutine");
            StartCoroutine("LerpToZero");
        }
        else if (chaseEvent.chaseState == ChaseEvent.ChaseState.Chasing)
        {
          // This is the modification to the shark's flash
          vignetteAlpha = Mathf.Clamp(chaseEvent.chaseProgress, 0, 1);

          // This is the modification based on speed
          lerp = chaseEvent.chaseProgress;
        }
    }

    public void PlayLoop()
    {
        // Cancels any running loop first so that only one routine drives the alpha.
        StopLoop();
        flashRoutine = StartCoroutine(LoopRoutine());
    }

    public void StopLoop(bool rezero = false)
    {
        if (flashRoutine != null)
            StopCoroutine(flashRoutine);

        // With rezero set, flashRoutine now holds the fade, so a later StopLoop cancels it.
        if (rezero)
            flashRoutine = StartCoroutine(LerpToZero());
    }

    public IEnumerator PulseCoroutine()
    {
        float alphaValue = image.color.a;
        float seconds = 0f;
        float pulseDuration = 0.5f;

        while (true)
        {
            seconds = 0f;

            // Alpha rises along 0 to 1 over 0.5 s and stops once it reaches vignetteAlpha; with a
            // peak of 0.5 this takes about 0.25 s, followed by a 0.5 s hold.
            while (alphaValue < vignetteAlpha)
            {
                seconds += Time.deltaTime;
                alphaValue = Mathf.Lerp(0f, 1f, seconds / pulseDuration);
                UpdateColor(alphaValue);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(pulseDuration);

            seconds = 0f;
            // Falls from the peak to 0 over 0.5 s, reading vignetteAlpha every frame, so Chasing
            // updates affect the current fall.
            while (alphaValue > 0f)
            {
                seconds += Time.deltaTime;
                alphaValue = Mathf.Lerp(vignetteAlpha, 0f, seconds / pulseDuration);
                UpdateColor(alphaValue);
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }
    }

    public IEnumerator LoopRoutine()
    {
        while (true)
        {
            // After the 0.85 offset each sine ranges from -0.15 to 1.85, and lerp blends the two
            // waves.
            float scale1 = Mathf.Sin(Time.time * speedScale1);
            scale1 += 0.85f;

            float scale2 = Mathf.Sin(Time.time * speedScale2);
            scale2 += 0.85f;

            float lerped = Mathf.Lerp(scale1, scale2, lerp);

            UpdateColor(lerped);
            yield return null;
        }
    }

    public IEnumerator LerpToZero()
    {
        // The current alpha only decides whether the loop runs; each frame it is replaced by a
        // fall from vignetteAlpha to 0 over 1.5 s, about 0.33 per second when the peak is 0.5.
        float scale = image.color.a;
        float seconds = 0f;
        const float duration = 1.5f;

        while (scale > 0f)
        {
            seconds += Time.deltaTime;
            scale = Mathf.Lerp(vignetteAlpha, 0f, seconds / duration);
            UpdateColor(scale);
            yield return new WaitForEndOfFrame();
        }

        // Pins alpha at exactly 0, including when the loop never ran.
        UpdateColor(0f);
    }

    void UpdateColor(float alphaValue)
    {
        targetColor = image.color;
        targetColor.a = alphaValue;
        image.color = targetColor;
    }
}
