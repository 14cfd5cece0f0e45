/*
 * Records frames with an alpha channel by drawing the scene twice, once over solid black and once
 * over solid white, and working out transparency from how much each pixel changes between the two.
 * StartCapture copies the parent camera into both recorder cameras, fixes the capture frame rate,
 * saves the time scale and creates a new output folder. Update then alternates every Unity frame:
 * on even frames time is frozen, the black camera draws and the Capture coroutine starts; on odd
 * frames the white camera draws and time runs again. Capture reads both renders, combines them,
 * writes one PNG, and calls EndCapture once framesToCapture is reached, which restores the saved
 * settings.
 */
using UnityEngine;
using System.Collections;

public class AlphaRecorderHD : MonoBehaviour
{
    public string folder = "ScreenshotFolder";
    public int frameRate = 25;
    public int framesToCapture = 25;

    /// <summary>
    /// videoframe is the index of the next output PNG and also advances for skipped frames;
    /// unityframe counts Update calls during capture, and its parity picks the black or white
    /// phase.
    /// </summary>
    private int videoframe = 0;
    private int unityframe = 0;
    private float originaltimescaleTime = 0;
    /// <summary>
    /// Holds the previous Time.captureFramerate as a boxed int so EndCapture can cast it back and
    /// restore it.
    /// </summary>
    private object bakCaptureFramerate;
    private string realFolder = string.Empty;

    public Camera whiteCam;
    public Camera blackCam;

    private bool capture = false;

    public bool autoStart = false;

    public int seed = -1;

    public int skipFrames = 0;

    // Use this for initialization
    public virtual void Start()
    {
        // A non-negative seed makes Random repeatable between recordings; the default of -1 leaves
        // it unseeded.
        if (seed >= 0) Random.seed = seed;
        // Resets the local transform so this object sits exactly at its parent's position,
        // rotation and scale.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        SetCamActive(false);
        if (autoStart) StartCapture();
    }

    public virtual void SetCamActive(bool b)
    {
        whiteCam.gameObject.SetActive(b);
        blackCam.gameObject.SetActive(b);
    }

    [ContextMenu("StartCapture")]
    public virtual void StartCapture()
    {
        // Starts only when no capture is running and the parent has a camera to copy.
        if (!capture && transform.parent.camera)
        {
            bakCaptureFramerate = Time.captureFramerate;
            // With captureFramerate set, each frame advances game time by 1/frameRate (0.04 s at
            // 25) however long the frame takes to render; since the black frames run at time scale
            // 0, each output frame covers one such step.
            Time.captureFramerate = frameRate;
            originaltimescaleTime = Time.timeScale;
            capture = true;
            whiteCam.CopyFrom(transform.parent.camera);
            whiteCam.backgroundColor = Color.white;
            whiteCam.clearFlags = CameraClearFlags.SolidColor;
            blackCam.CopyFrom(transform.parent.camera);
            blackCam.backgroundColor = Color.black;
            blackCam.clearFlags = CameraClearFlags.SolidColor;
            unityframe = 0;
            videoframe = 0;
            SetCamActive(true);
            realFolder = folder;
            // If "ScreenshotFolder" exists, it tries "ScreenshotFolder1", then
            // "ScreenshotFolder2", and so on, so earlier recordings are not overwritten.
            int count = 1;
            while (System.IO.Directory.Exists(realFolder))
            {
                realFolder = folder + count;
                count++;
            }
            System.IO.Directory.CreateDirectory(realFolder);
        }
    }

    public virtual void EndCapture()
    {
        if (capture)
        {
            capture = false;
            Time.captureFramerate = ((System.Int32)(bakCaptureFramerate));
            if (GlobalObj.instance) GlobalObj.instance.timeSpeed = originaltimescaleTime;
            Time.timeScale = originaltimescaleTime;
            SetCamActive(false);
        }
    }

    public virtual void Update()
    {
        if (!capture)
            return;

        // Time is frozen on the black frame so that the following white frame shows the same scene
        // state.
        if (unityframe % 2 == 0)
        { // black
            blackCam.enabled = true;
            whiteCam.enabled = false;
            if (GlobalObj.instance) GlobalObj.instance.timeSpeed = 0;
            Time.timeScale = 0;
            StartCoroutine(Capture());
        }
        else
        { // white			
            blackCam.enabled = false;
            whiteCam.enabled = true;
            if (GlobalObj.instance) GlobalObj.instance.timeSpeed = originaltimescaleTime;
            Time.timeScale = originaltimescaleTime;
        }

        unityframe++;
    }

    public virtual IEnumerator Capture()
    {
        if (videoframe < framesToCapture)
        {
            // A skipped frame still uses up an index: with skipFrames 2, no shot_0000.png or
            // shot_0001.png is written and the first file is shot_0002.png.
            if (skipFrames > 0)
            {
                skipFrames--;
                videoframe++;
                yield break;
            }

            string name = string.Format("{0}/shot_{1:D04}.png", realFolder, videoframe);
            // The first end-of-frame read takes the black render from the Update that started this
            // coroutine.
            yield return new WaitForEndOfFrame(); // It seems that the WaitForEndOfFrame triggers before the actual frame is finished
            float width = Screen.width * 1f;
            float height = Screen.height * 1f;
            Texture2D texb = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
            texb.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texb.Apply();
            yield return null;
            // Waiting one frame and then for its end gives the white render from the next Update.
            yield return new WaitForEndOfFrame();
            Texture2D texw = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
            texw.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texw.Apply();
            Color color = new Color();
            Texture2D outputtex = new Texture2D((int)(width), (int)(height), TextureFormat.ARGB32, false);
            for (var y = 0; y < outputtex.height; ++y)
            { // each row
                for (var x = 0; x < outputtex.width; ++x)
                { // each column                
                    // An opaque pixel reads the same over both backgrounds, so the difference is 0
                    // and alpha is 1; a fully transparent one gives 1 - 0 = 1, so alpha is 0. With
                    // white 0.75 and black 0.25, alpha is 0.5, and the black pixel divided by 0.5
                    // gives back the colour at full strength.
                    float alpha = texw.GetPixel(x, y).r - texb.GetPixel(x, y).r;
                    alpha = 1.0f - alpha;
                    // Fully transparent pixels become clear instead of being divided by zero.
                    if (alpha == 0)
                        color = Color.clear;
                    else color = texb.GetPixel(x, y) / alpha;
                    color.a = alpha;
                    outputtex.SetPixel(x, y, color);
                }
            }
            var pngShot = outputtex.EncodeToPNG();
            // While this will remove the memory leaks... it does actually slow down the capture 
            Object.Destroy(texb);
            Object.Destroy(texw);
            Object.Destroy(outputtex);
            System.IO.File.WriteAllBytes(name, pngShot);
            Debug.Log("Frame " + videoframe);
            videoframe++;
        }
        else
        {
            // Reached on the black phase after the last frame, so EndCapture runs one Update after
            // the final pair.
            Debug.Log("Complete! " + videoframe + " videoframes rendered (0 indexed)");
            EndCapture();
        }
    }
}
