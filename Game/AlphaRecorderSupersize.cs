/*
 * Uses the same black/white alternation as the HD recorder, but Capture only asks Unity for two
 * screenshots at superSize, named "NNNN black.png" and "NNNN white.png" in a numbered folder under
 * Assets/Resources. EndCapture restores the frame rate and time scale and starts
 * ProcessScreenshots. After a delay that coroutine runs DoProcessScreenshots, which loads each
 * pair through LoadFrame and writes "NNNN shot.png" beside them. The folder path in realFolder is
 * the state that links capture and processing, so it must not change between them.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Same black and white scheme, but it saves raw screenshots at superSize into Assets/Resources.
/// The alpha frames are built only after capture ends, by loading those files back from disk.
/// </summary>
public class AlphaRecorderSupersize : MonoBehaviour
{
    public string folder = "ScreenshotFolder";
    public int frameRate = 25;
    public int framesToCapture = 25;

    private int videoframe = 0;
    private int unityframe = 0;
    private float originaltimescaleTime = 0;
    private object bakCaptureFramerate;
    private string realFolder = string.Empty;

    public Camera whiteCam;
    public Camera blackCam;

    /// <summary>
    /// Multiplier that Application.CaptureScreenshot applies to the screen resolution of each saved
    /// shot.
    /// </summary>
    public int superSize = 1;

    private bool capture = false;

    // Use this for initialization
    public virtual void Start()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        SetCamActive(false);
    }

    public virtual void OnDestroy()
    {
        ClearScreenshots();
    }

    public virtual void ClearScreenshots()
    {
        // Deletes two fixed files, Black.png and White.png, in the project's Resources folder; the
        // numbered frames in realFolder are left in place.
        System.IO.File.Delete(Application.dataPath + "/Resources/Black.png");
        System.IO.File.Delete(Application.dataPath + "/Resources/White.png");
    }

    public virtual void SetCamActive(bool b)
    {
        whiteCam.gameObject.SetActive(b);
        blackCam.gameObject.SetActive(b);
    }

    [ContextMenu("StartCapture")]
    public virtual void StartCapture()
    {
        if (!capture && transform.parent.camera)
        {
            bakCaptureFramerate = Time.captureFramerate;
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
            // The path is relative to the working directory, and a numeric suffix is added when
            // the folder exists, as in the HD recorder.
            realFolder = "Assets/Resources/" + folder;
            int count = 1;
            while (System.IO.Directory.Exists(realFolder))
            {
                realFolder = "Assets/Resources/" + folder + count;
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
            // Processing starts here, so it runs once per finished capture.
            StartCoroutine(ProcessScreenshots());
            SetCamActive(false);
        }
    }

    public virtual IEnumerator ProcessScreenshots()
    {
        // The three-second wait gives the last requested screenshots time to be written before
        // they are read back; it counts scaled time, which EndCapture has just restored.
        yield return new WaitForSeconds(3);
        DoProcessScreenshots();
    }

    public virtual void DoProcessScreenshots()
    {
        // framesToCapture is used here, so a change made after capture changes how many indices
        // are processed.
        for (int i = 0; i < framesToCapture; i++)
        {
            string resName = string.Format("{0:D04} black", i);
            // Strips the prefix to give the folder's name relative to Resources.
            string dir = realFolder.Replace("Assets/Resources/", "");
            resName = dir + "/" + resName;
            object tex = Resources.Load(resName);
            // The pixels come from LoadFrame reading the file directly; if either image of a pair
            // is missing or cannot be read, that index is skipped and gets no output file.
            Texture2D Btex = LoadFrame(string.Format("{0}/{1:D04} black.png", realFolder, i));
            if (Btex == null)
            {
                continue;
            }

            resName = string.Format("{0:D04} white", i);
            resName = dir + "/" + resName;
            tex = Resources.Load(resName);
            Texture2D Wtex = LoadFrame(string.Format("{0}/{1:D04} white.png", realFolder, i));
            if (Wtex == null)
            {
                continue;
            }

            Color color = new Color();
            // Output size follows the loaded file, so superSize 2 on a 1280x720 screen gives
            // 2560x1440.
            Texture2D outputtex = new Texture2D(Wtex.width, Wtex.height, TextureFormat.ARGB32, false);
            for (int y = 0; y < outputtex.height; ++y)
            { // each row
                for (int x = 0; x < outputtex.width; ++x)
                { // each column                
                    // Same alpha rule as the HD recorder: 1 minus the red difference between the
                    // white and black images.
                    float alpha = Wtex.GetPixel(x, y).r - Btex.GetPixel(x, y).r;
                    alpha = 1.0f - alpha;
                    if (alpha == 0)
                        color = Color.clear;
                    else color = Btex.GetPixel(x, y) / alpha;
                    color.a = alpha;
                    outputtex.SetPixel(x, y, color);
                }
            }
            var pngShot = outputtex.EncodeToPNG();
            // While this will remove the memory leaks... it does actually slow down the capture 
            Object.Destroy(Btex);
            Object.Destroy(Wtex);
            Object.Destroy(outputtex);
            string name = string.Format("{0}/{1:D04} shot.png", realFolder, i);
            System.IO.File.WriteAllBytes(name, pngShot);
        }
        // Runs after every index has been tried, whether or not it produced a file.
        ClearScreenshots();
    }

    private Texture2D LoadFrame(string path)
    {
        if (!System.IO.File.Exists(path))
            return null;
        // The 2x2 size is temporary; LoadImage replaces the size and pixels with the decoded file,
        // and on failure the texture is destroyed and null returned.
        Texture2D t = new Texture2D(2, 2);
        if (!t.LoadImage(System.IO.File.ReadAllBytes(path)))
        {
            Object.Destroy(t);
            return null;
        }
        return t;
    }

    public virtual void Update()
    {
        if (!capture)
            return;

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

    /// <summary>
    /// Saves a screenshot to path at superSize and returns null.
    /// </summary>
    [Boo.Lang.DuckTyped]
    public virtual object CaptureFrame(string path, string resName)
    {
        Application.CaptureScreenshot(path, superSize);
        object tex = Resources.Load(resName);
        object tex2 = Resources.Load(resName + ".png");
        object tex3 = Resources.Load("Resources/Black.png");
        return null;
    }

    public virtual IEnumerator Capture()
    {
        if (videoframe < framesToCapture)
        {
            string name = null;
            // The black screenshot is requested at the end of the Update that froze time.
            yield return new WaitForEndOfFrame(); // It seems that the WaitForEndOfFrame triggers before the actual frame is finished			
            Application.CaptureScreenshot(string.Format("{0}/{1:D04} black.png", realFolder, videoframe), superSize);
            yield return null;
            yield return new WaitForEndOfFrame();
            // One frame later the white camera is drawing, so this shot forms the pair with the
            // same index.
            Application.CaptureScreenshot(string.Format("{0}/{1:D04} white.png", realFolder, videoframe), superSize);
            videoframe++;
        }
        else
        {
            // As in the HD recorder, this branch runs on the black phase after the last pair.
            Debug.Log("Complete! " + videoframe + " videoframes rendered (0 indexed)");
            EndCapture();
        }
    }
}
