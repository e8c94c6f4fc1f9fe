/*
 * Describes a 17-part ragdoll skeleton, where each RagdollPartInfo holds a key, a name search
 * pattern and the Transform found for it. The constructor builds every part with its pattern.
 * LoadGameObject then fills the transforms from a prefab: root comes from a component type and the
 * other parts from a name search on primarySearch. Copy produces an independent set of parts with
 * the same keys and patterns. Its transforms are left empty, so LoadGameObject must run again on
 * the copy.
 */
using System;
using UnityEngine;

[Serializable]
public class RagdollBodyInfo
{
	public RagdollPartInfo root;
	public RagdollPartInfo pelvis;
	public RagdollPartInfo chest;
	public RagdollPartInfo neck;
	public RagdollPartInfo leftArm;
	public RagdollPartInfo leftElbow;
	public RagdollPartInfo rightArm;
	public RagdollPartInfo rightElbow;
	public RagdollPartInfo leftThigh;
	public RagdollPartInfo leftKnee;
	public RagdollPartInfo rightThigh;
	public RagdollPartInfo rightKnee;
	public RagdollPartInfo rightHand;
	public RagdollPartInfo head;
	public RagdollPartInfo leftHand;
	public RagdollPartInfo leftAnkle;
	public RagdollPartInfo rightAnkle;

	public RagdollBodyInfo()
	{
		 // The patterns use "L" and "R" prefixes to tell left from right parts.
		 root  = new RagdollPartInfo("Root", "(.*)_body" );
		 pelvis = new RagdollPartInfo("Pelvis", "Pelvis");
		 chest = new RagdollPartInfo("Chest", "Chest");
		 neck = new RagdollPartInfo("Neck", "Neck");
		 leftArm  = new RagdollPartInfo("LeftArm", "L(.*)Arm");
		 leftElbow = new RagdollPartInfo("LeftElbow", "L(.*)Elbow");
		 rightArm  = new RagdollPartInfo("RightArm", "R(.*)Arm");
		 rightElbow = new RagdollPartInfo("RightElbow", "R(.*)Elbow");
		 leftThigh = new RagdollPartInfo("LeftThigh", "L(.*)Thigh");
		 leftKnee = new RagdollPartInfo("LeftKnee", "L(.*)Knee");
		 rightThigh = new RagdollPartInfo("RightThigh", "R(.*)Thigh");
		 rightKnee = new RagdollPartInfo("RightKnee", "R(.*)Knee");
		 rightHand = new RagdollPartInfo("RightHand", "R(.*)Hand");
		 head = new RagdollPartInfo("Head", "(.*)Head(.*)");
		 leftHand = new RagdollPartInfo("LeftHand", "L(.*)Hand");
		 leftAnkle = new RagdollPartInfo("LeftAnkle", "L(.*)Ankle");
		 rightAnkle = new RagdollPartInfo("RightAnkle", "R(.*)Ankle");
	}

	public void LoadGameObject(GameObject prefab)
	{
		// Root is found by component type, not by name: it is the transform of the first
		// SkinnedMeshRenderer in the prefab. Its "(.*)_body" pattern is not used here.
		root.transform = FindTypeRecursively<SkinnedMeshRenderer>(prefab);
		pelvis.transform = FindNameRecursively(prefab, pelvis);
		chest.transform = FindNameRecursively(prefab, chest);
		neck.transform = FindNameRecursively(prefab, neck);
		leftArm.transform = FindNameRecursively(prefab, leftArm);
		leftElbow.transform = FindNameRecursively(prefab, leftElbow);
		rightArm.transform = FindNameRecursively(prefab, rightArm);
		rightElbow.transform = FindNameRecursively(prefab, rightElbow);
		leftThigh.transform = FindNameRecursively(prefab, leftThigh);
		leftKnee.transform = FindNameRecursively(prefab, leftKnee);
		rightThigh.transform = FindNameRecursively(prefab, rightThigh);
		rightKnee.transform = FindNameRecursively(prefab, rightKnee);
		rightHand.transform = FindNameRecursively(prefab, rightHand);
		head.transform = FindNameRecursively(prefab, head);
		leftHand.transform = FindNameRecursively(prefab, leftHand);
		leftAnkle.transform = FindNameRecursively(prefab, leftAnkle);
		rightAnkle.transform = FindNameRecursively(prefab, rightAnkle);
	}

	public RagdollBodyInfo Copy()
	{
		// The object initializer runs the constructor first and then replaces each part with a
		// copy. The result therefore shares no RagdollPartInfo with this one, and every transform
		// stays null until LoadGameObject runs.
		return new RagdollBodyInfo
		{
			root = root.Copy(),
			pelvis = pelvis.Copy (),
			chest = chest.Copy (),
			neck = neck.Copy (),
			leftArm = leftArm.Copy (),
			leftElbow = leftElbow.Copy (),
			rightArm = rightArm.Copy (),
			rightElbow = rightElbow.Copy (),
			leftThigh = leftThigh.Copy (),
			leftKnee = leftKnee.Copy (),
			rightThigh = rightThigh.Copy (),
			rightKnee = rightKnee.Copy (),
			rightHand = rightHand.Copy (),
			head = head.Copy (),
			leftHand = leftHand.Copy (),
			leftAnkle = leftAnkle.Copy (),
			rightAnkle = rightAnkle.Copy ()
		};
	}

	public static Transform FindTypeRecursively<T>(GameObject prefab) where T : Component
	{
		// Searches the prefab and its active descendants. When none has a T,
		// GetComponentInChildren returns null and reading .transform throws.
		return prefab.GetComponentInChildren<T>().transform;
	}

	public static Transform FindNameRecursively(GameObject prefab, RagdollPartInfo partInfo)
	{
		// Only primarySearch is used for the lookup; the key plays no part in it.
		return GameObjectUtility.FindNameRecursively( prefab.transform, partInfo.primarySearch );
	}
}
