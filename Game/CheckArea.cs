/// <summary>
/// On each LateUpdate, looks for a living viking or viking catapult within 1 unit of this object's
/// x and reports this area to SceneDefs. By default it then disables itself, so it reports only
/// once.
/// </summary>
[System.Serializable]
public class CheckArea : UnityEngine.MonoBehaviour
{
    protected UnityEngine.Transform trans;
    public bool disableOnCheck = true;

    public virtual void Start()
    {
        this.trans = this.transform;
    }

    public virtual bool ValidChar(ColObject obj)
    {
        Viking viking = obj as Viking;
        if (viking != null && viking.IsAlive())
        {
            return true;
        }
        VikingCatapult catapult = obj as VikingCatapult;
        return catapult != null && catapult.IsAlive();
    }

    public virtual void LateUpdate()
    {
        if (Util.FindCharNearby(this.trans.position.x, 1f, this.ValidChar) != null)
        {
            SceneDefs.instance.OnCheckArea(this);
            if (this.disableOnCheck)
                ((UnityEngine.Behaviour)this).enabled = false;
        }
    }
}
