/*
 * Renders this object's camera into a square temporary RenderTexture and copies the image into a
 * caller-supplied Texture2D. Awake allocates the RenderTexture and OnDestroy releases it.
 * CreateSnapShot builds a destination texture of the same size.
 */
using UnityEngine;
using System.Collections;
using System;
using DynamicUI;

public class ScreenshotTaker : MonoBehaviour
{
    Camera cam;
    RenderTexture rt;
    int resWidth = 2550;

    void Awake()
    {
        cam = GetComponent<Camera>();

        resWidth = Screen.width;
        // A screen 1080 pixels wide gives a 512×512 texture, and a 400-pixel-wide screen keeps
        // 400×400.
        resWidth = Mathf.Clamp(resWidth, 0, 512);
        rt = RenderTexture.GetTemporary(resWidth, resWidth, 24);

        cam.targetTexture = rt;

    }

    void OnDestroy()
    {
        RenderTexture.ReleaseTemporary(rt);
    }


    public Texture2D CreateSnapShot()
    {
        resWidth = Screen.width;
        resWidth = Mathf.Clamp(resWidth, 0, 512);
        return new Texture2D(resWidth, resWidth, TextureFormat.RGBA32, false);
    }

    public void TakeScreen(Texture2D source, Action<Texture2D> textureHandler, Action actionBeforeShot, Action actionAfterShot)
    {
        // A coroutine cannot start on an inactive GameObject, so the object is activated first.
        // SaveScreen deactivates it again when done.
        gameObject.SetActive(true);
        StartCoroutine(SaveScreen(source, textureHandler, actionBeforeShot, actionAfterShot));
    }

    IEnumerator SaveScreen(Texture2D source, Action<Texture2D> textureHandler, Action actionBeforeShot, Action actionAfterShot)
    {
        // The before-callback runs in the current frame. The read happens after WaitForEndOfFrame,
        // once this frame's rendering is complete.
        actionBeforeShot();
        //We should only read the screen buffer after rendering is complete
        yield return new WaitForEndOfFrame();

        //Render the image
        cam.Render();

        //Grab the rendered image
        RenderTexture.active = rt;
        source.ReadPixels(new Rect(0, 0, resWidth, resWidth), 0, 0);
        source.Apply();

        textureHandler(source);
        actionAfterShot();
        gameObject.SetActive(false);
    }
}
