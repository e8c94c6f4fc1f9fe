/*
 * A coroutine moves target to value's position once per frame, starting with StartCopy and ending
 * with StopCopy. value falls back to this transform, and target can be found by copyTag at Start.
 */
using UnityEngine;
using System.Collections;

public class PositionCopierToCoroutine : MonoBehaviour
{
	public Transform target;
	public Transform value;

	public string copyTag;

	Coroutine routine = null;

	void Start()
	{
		if (target == null && copyTag.Length > 0)
		{
			target = GameObject.FindGameObjectWithTag(copyTag)?.transform;
		}
	}

	public void StartCopy()
	{
		// Stops any copy that is already running, so only one coroutine writes to target.
		if (routine != null)
		{
			StopCoroutine(routine);
		}

		if (value == null)
		{
			value = transform;
		}

		if (target != null)
		{
			routine = StartCoroutine(UpdateCopy());
		}
	}

	public void StopCopy()
	{
		if (routine != null)
		{
			StopCoroutine(routine);
		}
	}

	IEnumerator UpdateCopy()
	{
		while(true)
		{
			target.position = value.position;
			yield return null;
		}
	}
}
