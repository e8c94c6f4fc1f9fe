/*
 * Marks an object as collectable and carries its coin value and its effect and trail pool keys;
 * the required components are cached in Start for CoinCollector to read.
 */
using Lanretor.Recycler;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(PositionCopierToCoroutine))]
[RequireComponent(typeof(Recyclable))]
public class Collectable : MonoBehaviour
{
    public bool destroyOnCollect;
    public int coinValue;
    public string collectKey;
    public string trailKey;

    private Recyclable _recyclable;
    public Recyclable Recyclable
    {
        get { return _recyclable; }
    }

    private PositionCopierToCoroutine _positionCopier;
    public PositionCopierToCoroutine PositionCopier
    {
        get { return _positionCopier; }
    }

    /// <summary>
    /// Until Start has run, Recyclable and PositionCopier both return null.
    /// </summary>
    private void Start() {
        _recyclable = GetComponent<Recyclable>();
        _positionCopier = GetComponent<PositionCopierToCoroutine>();
    }
}
