/*
 * Holds a position delta and a time delta as one mutable pair.
 */
using UnityEngine;

public class SamplePoint {
    public float positionDelta, timeDelta;

    public SamplePoint(float positionDelta, float timeDelta) {
        this.positionDelta = positionDelta;
        this.timeDelta = timeDelta;
    }
}
