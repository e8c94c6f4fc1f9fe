// Stand-in for the NativeShare plug-in (the OS share sheet): logs what it was asked to share.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string title, string mimeType)
    {
        Debug.Log("[NativeShare] " + body + " | " + filePath + " | " + title + " | " + mimeType);
    }
}
