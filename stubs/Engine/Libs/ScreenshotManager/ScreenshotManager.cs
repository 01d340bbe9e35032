// Stand-in for the ScreenshotManager plug-in: Save writes a blank 1x1 PNG into
// Application.persistentDataPath and raises ScreenshotFinishedSaving.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static event Action ScreenshotFinishedSaving;

    // Stand-in specific: where the last screenshot went.
    public static string LastSavedPath { get; private set; }

    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

    public static IEnumerator Save(string fileName, string albumName = "MyScreenshots", bool callEndOfFrame = false)
    {
        if (callEndOfFrame)
        {
            yield return new WaitForEndOfFrame();
        }
        string folder = Path.Combine(Application.persistentDataPath, albumName ?? "");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".png");
        File.WriteAllBytes(path, BlankPng);
        LastSavedPath = path;
        ScreenshotFinishedSaving?.Invoke();
    }
}
