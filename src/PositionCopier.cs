/*
 * Each frame, moves target to this object's position. At Start, target can be found by tag; if it
 * is still null, this object deactivates itself.
 */
using UnityEngine;

public class PositionCopier : MonoBehaviour
{
	public Transform target;
	public string tag;

	void Start()
	{
		if (target == null && tag.Length > 0)
		{
			target = GameObject.FindGameObjectWithTag(tag)?.transform;
		}

		if (target == null)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		target.position = transform.position;
	}

	public void SetTagKey(string key)
	{
		tag = key;
	}
}
