/*
 * A debug key: pressing A renders the camera into a 640x640 texture on a transparent background
 * and writes it out as a PNG, then restores the camera's clear settings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class testCaptcha : MonoBehaviour {

    [SerializeField]
    private Camera cam;
    private RenderTexture rt;

	// Update is called once per frame
	void Update () {
        //Aキーを押すとキャプチャする
        if (Input.GetKeyDown(KeyCode.A)){
            StartCoroutine(Capture());
        }
    }

    IEnumerator Capture()
    {
  
        rt = new RenderTexture(640, 640, 24);
        Color backgroundColor = cam.backgroundColor;
        CameraClearFlags clearFlags = cam.clearFlags;
        // Clearing to black with zero alpha leaves empty areas transparent in the PNG.
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        yield return null;
        cam.targetTexture = rt;
        // Waiting for the end of the frame lets the camera render into rt before ReadPixels copies
        // from the active render texture.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        Object.Destroy(tex);
        System.DateTime thisDay = System.DateTime.Now;
        // Names hold the month, day and time to the second but no year, so two captures in the
        // same second write to one file.
        string dateStr = thisDay.ToString("MMddHHmmss");
        string filename = Application.persistentDataPath + "/SS/" + dateStr + ".png";
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filename));
        System.IO.File.WriteAllBytes(filename, bytes);
        cam.targetTexture = null;
        cam.backgroundColor = backgroundColor;
        cam.clearFlags = clearFlags;
        RenderTexture.active = null;
        Object.Destroy(rt);
    }
   
}
