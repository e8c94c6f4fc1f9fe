/*
 * Moves the camera after a target through a queue of CameraLook entries. Queued looks run oldest
 * first. FixedUpdate drops the front look once its timed duration reaches zero, then picks the
 * front look, or defaultLook when none is queued, and LateUpdate applies that look's smoothing
 * toward the target. ResetSmoother rebuilds defaultLook from the current rotation and the regular
 * or ultrawide offset. The bump methods run coroutines that push the camera by Perlin noise shaped
 * by curve.
 */
using System.Collections;
using System.Collections.Generic;
using Bribedex.Mobile;
using UnityEngine;

public class SmoothCamera2D : MonoBehaviour
{
    [SerializeField] private Transform _target; // the target that we are going to smooth towards

    public Transform Target
    {
        get { return _target; }
    }

    private bool _hasTarget;
    public bool HasTarget
    {
        get { return _hasTarget; }
    }

    #region LOOKS

    public Transform positionDeltaTransform;
    
    public CameraLook defaultLook;
    public CameraLook currentLook;
    public LookQueue cameraQueue;

    
    public bool isUltrawide;
    public Vector3 ultrawideOffset;
    public Vector3 regularOffset;

    #endregion

    #region CAMERA SHAKE

    public Vector3 offset;
    public Coroutine routine;
    public AnimationCurve curve;

    #endregion

    #region Queue Methods

    /// <summary>
    /// Both queue methods append, so a new look takes effect only after every look ahead of it has
    /// been removed; a duration of -1 keeps a look until RemoveLook or RemoveAllLooks.
    /// </summary>
    public void TransformLookAt(Transform target, float lookSpeed, Vector3 lookPosition, float positionDuration, float duration = -1f) {
        cameraQueue.Add(new TransformLook(target, lookSpeed, lookPosition, positionDuration, duration));
    }

    public void RotationLookAt(Quaternion rotation, float lookSpeed, Vector3 lookPosition, float positionDuration, float duration = -1f) {
        cameraQueue.Add(new RotationLook(rotation, lookSpeed, lookPosition, positionDuration, duration));
    }

    public void RemoveAllLooks() {
        cameraQueue.Clear();
        currentLook = defaultLook;
    }

    public void RemoveLook() {
        cameraQueue.Remove();
        if (cameraQueue.HasLooks()) {
            currentLook = cameraQueue.TopLook();
        }
        else {
            currentLook = defaultLook;
        }
    }

    public void SetTarget(Transform target) {
        _target = target;
        _hasTarget = (_target != null);
    }

	#endregion

    void Awake() {
        cameraQueue = new LookQueue();
        _hasTarget = (_target != null);
    }

    void Start() {
        AspectRatio aspectRatio = Device.RatioForSize(Screen.width, Screen.height);
        isUltrawide = (aspectRatio == AspectRatio._39x18);
        
        ResetSmoother();
    }

    void FixedUpdate() {
        cameraQueue.FixedUpdateQueue();

        if (cameraQueue.HasLooks()) {
            currentLook = cameraQueue.TopLook();
        }
        else {
            currentLook = defaultLook;
        }
    }

    void LateUpdate() {
        // update position
        if (_hasTarget) {
            currentLook.UpdateLook(transform, _target, false);
        }             
    }

    public void ResetSmoother() {
        RemoveAllLooks();

        Vector3 offset = isUltrawide ? ultrawideOffset : regularOffset;
        // The default look keeps the camera's current rotation, slerps 0.7 of the way toward it on
        // each update, and is permanent with a duration of -1.
        defaultLook = new RotationLook(transform.rotation, 0.7f, offset, 0.05f, -1f);
        if (_hasTarget) {
            // With instant set, the rotation snaps straight to the stored one, while the position
            // still moves by only one smoothing step.
            defaultLook.UpdateLook(transform, _target, true);
        }
        currentLook = defaultLook;
    }

    // --- e.g. used to reset back after animation playing

    public void AnimateToCurrentLook() {
        StartCoroutine(ReturnRoutine(2.0f));
    }

    IEnumerator ReturnRoutine(float duration) {

        while(duration > 0.0f) {
            // The countdown uses unscaled time, so the two seconds pass even when timeScale is
            // zero.
            duration -= Time.unscaledDeltaTime;
            currentLook.UpdateLook(transform, _target, false);
            yield return null;
        }
    }

    // --- CAMERA SHAKE

    public void MinorBump() {
        // MinorBump shakes harder for 0.2 s at scale 0.15, and LongBump shakes gently for 0.5 s at
        // scale 0.05; both sample the noise 25 times faster than real time, and starting either
        // one stops the shake already running.
        if (routine != null) StopCoroutine(routine);
        this.routine = StartCoroutine(ShakeRoutine(0.2f, 0.15f, 25.0f));
    }

    public void LongBump() {
        if (routine != null) StopCoroutine(routine);
        this.routine = StartCoroutine(ShakeRoutine(0.5f, 0.05f, 25.0f));
    }

    public Vector3 Recalculate(float perlinScale = 1.0f) {
        float time = Time.time * perlinScale;
        // PerlinNoise returns about 0 to 1, so multiplying by 2 and subtracting 1 gives roughly -1
        // to 1; sampling two different rows, 1 and -0.133, makes x and y vary independently.
        float x = Mathf.PerlinNoise(time, 1f) * 2.0f - 1.0f;
        float y = Mathf.PerlinNoise(time, -0.133f) * 2.0f - 1.0f;
        return new Vector3(x, y, 0f);
    }

    IEnumerator ShakeRoutine(float duration = 0.25f, float shakeScale = 0.5f, float perlinScale = 1.0f) {
        float time = 0f;
        float timeMult = 1f / duration;
        while(time < duration) {
            offset = Recalculate(perlinScale);
            // The curve is read at elapsed time over duration, clamped to 0..1; for example,
            // halfway through a 0.2 s MinorBump it is read at 0.5 and multiplied by 0.15.
            offset *= curve.Evaluate(Mathf.Clamp01(timeMult * time)) * shakeScale;
            (transform).position += offset;

            time += Time.deltaTime;
            // The offset is added on top of the current position, and the look's SmoothDamp in the
            // following LateUpdate pulls the camera back from it.
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }
}

/// <summary>
/// First-in, first-out list of looks: TopLook is the oldest entry at index 0, and Add appends at
/// the end.
/// </summary>
public class LookQueue
{
    private List<CameraLook> queue;
    private CameraLook topQueue;

    public LookQueue() {
        queue = new List<CameraLook>();
    }

    public CameraLook TopLook() {
        return queue[0];
    }

    public bool HasLooks() {
        return (queue.Count > 0);
    }

    public void Add(CameraLook look) {
        queue.Add(look);
    }

    public void Remove() {
        queue.RemoveAt(0);
    }

    public void Clear() {
        queue.Clear();
    }

    public void FixedUpdateQueue() {
        if (queue.Count > 0) {
            topQueue = queue[0];

            // An exact zero is reachable because UpdateLook clamps an expiring duration to 0,
            // while a duration of -1 never counts down and is never removed here. Only the front
            // look is checked, so at most one look is removed per fixed step.
            if(topQueue.duration == 0.0f) {
                Remove();
            }
        }
    }
}


/// <summary>
/// Base look: follows the target at targetOffset with SmoothDamp and counts down an optional
/// lifetime in unscaled time.
/// </summary>
[System.Serializable]
public class CameraLook
{
    private Vector3 _velocity;
    public Vector3 targetOffset;
    [SerializeField] private bool _isScaled;

    public float positionDamp;
    public float smoothTime = 0.0167f;
    public float duration = -1f; // Duration of -1 equals permanent
    public float maxSpeed = 50f;

    public CameraLook(Vector3 offset, float positionDamp, float duration = -1f) {
        this.targetOffset = offset;
        this.positionDamp = positionDamp;
        this.duration = duration;
    }

    public Vector3 Velocity {
        get { return _velocity; }
    }

    public bool IsScaled {
        get { return _isScaled; }
        set { _isScaled = value; }
    }

    public virtual void UpdateLook(Transform cameraTransform, Transform targetTransform, bool instant = false) { // this is the primitive update look, which updates position only

        // evaluate duration, determines when and whether query will be removed
        if (this.duration > 0.0f) {
            this.duration -= Time.unscaledDeltaTime;
            if (this.duration < 0.0f) {
                this.duration = 0.0f;
            }
        }
        
        // smooth damp look 
        Vector3 targetPosition = targetTransform.position + targetOffset; // the target position
        // With IsScaled set, the move uses game time and stops when timeScale is 0; otherwise
        // unscaled time keeps it moving.
        float time = IsScaled ? Time.deltaTime : Time.unscaledDeltaTime;
        // SmoothDamp carries _velocity from one call to the next, so each look instance keeps its
        // own velocity; no speed cap is applied.
        Vector3 newPosition = Vector3.SmoothDamp(cameraTransform.position, targetPosition, ref _velocity, smoothTime, float.PositiveInfinity, time);            
        cameraTransform.position = newPosition;
    }
}

[System.Serializable]
public class RotationLook : CameraLook
{
    public Quaternion rotation;
    public float rotationDamp;

    public RotationLook(Quaternion rotation, float rotationDamp, Vector3 position, float moveSpeed, float duration = -1f)
        : base(position, moveSpeed, duration)
    {
        this.rotation = rotation;
        this.rotationDamp = rotationDamp;
    }

    public override void UpdateLook(Transform cameraTransform, Transform targetTransform, bool instant = false)
    {
        base.UpdateLook(cameraTransform, targetTransform);
        
        if (instant) {
            cameraTransform.rotation = rotation;
        }
        else {
            // Slerp moves by a fixed fraction on each call: rotationDamp 0.7 closes 70% of the
            // remaining angle on each LateUpdate, so how fast the rotation settles depends on the
            // frame rate.
            cameraTransform.rotation = Quaternion.Slerp(cameraTransform.rotation, rotation, rotationDamp);
        }
    }
}
