/*
 * Serializable record that pairs an AccessoryLocation with a position, a rotation and a scale,
 * each stored as a Vector3 by the constructor.
 */
using System;
using Characters;
using UnityEngine;

[Serializable]
public class AccessoryInfo
{
	public AccessoryLocation accLocation;

	public Vector3 position;
	public Vector3 rotation;
	public Vector3 scale;

	public AccessoryInfo(AccessoryLocation accLocation, Vector3 position, Vector3 rotation, Vector3 scale)
	{
		this.accLocation = accLocation;

		this.position = position;
		this.rotation = rotation;
		this.scale = scale;
	}
}
