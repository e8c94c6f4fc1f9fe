/*
 * Has no members of its own beyond an empty public constructor.
 */
using UnityEngine;

public class AttachmentSplasher : Splasher
{
    public AttachmentSplasher() { }
}
