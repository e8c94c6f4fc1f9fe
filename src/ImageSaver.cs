using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves a screen rectangle as fileName.png in persistentDataPath.
/// </summary>
public class ImageSaver : MonoBehaviour
{
    /// <summary>
    /// Reads the rect at the end of the frame, writes the PNG, then calls onSaved with fileName.
    /// </summary>
    public void TakeScreenshot(string fileName, Rect screenRect, Action<string> onSaved)
    {
        StartCoroutine(Save(fileName, screenRect, onSaved));
    }

    IEnumerator Save(string fileName, Rect screenRect, Action<string> onSaved)
    {
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Mathf.Max(1, (int)Mathf.Abs(screenRect.width)), Mathf.Max(1, (int)Mathf.Abs(screenRect.height)), TextureFormat.RGB24, false);
        texture.ReadPixels(screenRect, 0, 0);
        texture.Apply();
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName + ".png"), texture.EncodeToPNG());
        Destroy(texture);
        onSaved(fileName);
    }
}
