/*
 * Saves Screenshot.png, scaled by superSize, from the context menu.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour
{
    public int superSize;
    [ContextMenu("Take Screenshot")]
    public virtual void OnScreenshot() => Application.CaptureScreenshot("Screenshot.png", superSize);
}
