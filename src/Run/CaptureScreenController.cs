/*
 * Captures the full screen after the current frame has rendered. It writes the image as a PNG
 * named from Player.main.lastMovieImage in the persistent data path, then passes the texture to an
 * optional callback.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 截屏: 存为 persistentDataPath/&lt;Player.main.lastMovieImage&gt;.png, 作为录像的封面
/// </summary>
public class CaptureScreenController : MonoSingleton<CaptureScreenController>
{
    public void CreateTexture(Action<Texture2D> callback)
    {
        StartCoroutine(Capture(callback));
    }

    private IEnumerator Capture(Action<Texture2D> callback)
    {
        // ReadPixels has to wait until the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, Player.main.lastMovieImage + ".png"), tex.EncodeToPNG());
        if (callback != null) callback(tex);
    }
}
