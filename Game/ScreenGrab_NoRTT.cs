/// <summary>
/// Grab variant that reads the frame straight from the screen: Awake prepares the HUD camera's
/// screenTex2D, and the first OnPostRender after a request copies the screen into it, discards the
/// HUD render texture and marks the grab CAPTURED.
/// </summary>
[System.Serializable]
public class ScreenGrab_NoRTT : ScreenGrab
{
    public ScreenGrab_NoRTT()
    {}
    
    public override void Awake()
    {
        base.Awake();
        if (this.hudCamera)
        {
            this.hudCamera.InitScreenTex2D();
        }
    }
    
    public virtual void OnPostRender()
    {
        if (this.state == ScreenGrabState.REQUESTED && this.hudCamera.screenTex2D)
        {
            this.hudCamera.screenTex2D.ReadPixels(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
            this.hudCamera.screenTex2D.Apply();
            this.hudCamera.DestroyScreenRT();
            this.state = ScreenGrabState.CAPTURED;
        }
    }
}
