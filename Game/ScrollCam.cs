/// <summary>
/// Holds a zoom speed that defaults to 50 and forwards tween-complete and intro-complete callbacks
/// to the InputMgr singleton; Start and Update are empty.
/// </summary>
[System.Serializable]
public class ScrollCam : UnityEngine.MonoBehaviour
{
    public float ZoomSpeed;
    
    public ScrollCam()
    {
        this.ZoomSpeed = 50;
    }
    
    public virtual void Start()
    {}
    
    public virtual void onTweenComplete()
    {
        InputMgr.instance.onTweenComplete();
    }
    
    public virtual void onIntroComplete()
    {
        InputMgr.instance.onIntroComplete();
    }
    
    public virtual void Update()
    {}
}
