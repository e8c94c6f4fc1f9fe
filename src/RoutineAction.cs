using System.Collections;
using UnityEngine;

/// <summary>
/// A behaviour whose action is one coroutine, started and stopped from outside.
/// </summary>
public class RoutineAction : MonoBehaviour
{
    Coroutine _routine;

    public virtual void StartAction()
    {
        StopAction();
        _routine = StartCoroutine(ActionRoutine());
    }

    public void StopAction()
    {
        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }
    }

    protected virtual IEnumerator ActionRoutine()
    {
        yield break;
    }
}
