/*
 * Looks for a flying rock that carries a linked viking within radius of this area's projected
 * screen position. When one is found, it reports the check and shows a power-up effect there.
 * LateUpdate refreshes projectedPos before searching, because ValidObj measures against it.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class CatapultedVikingTarget : CheckArea
{
    public bool projectPos;
    private Vector3 projectedPos;
    public float radius;
    public CatapultedVikingTarget() {
        this.projectPos = true;
        this.radius = 5;
    }
    public virtual  bool ValidObj(ColObject obj) {
        Rock rock = obj as Rock;
        // The distance uses only x and y; the Vector2 cast drops z.
        return rock != null && rock.state == Rock.RockState.FLYING && rock.linkedViking && (((Vector2)(projectedPos - rock.transform.position)).magnitude <= this.radius);
    }
    public override  void LateUpdate() {
        this.projectedPos = InputMgr.instance.GetProjectedPos(this.trans.position, 0);
        // The search gets only the projected x; ValidObj then applies the full 2D radius test.
        if ((Util.FindColObjNearby(projectedPos.x, this.radius, ColSphereMgr.ColLayer.PROJECTILE_LAYER, this.ValidObj) != null)) {
            SceneDefs.instance.OnCheckArea(this);
            SwarmItem item = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.POWER_UP);
            if (item) item.transform.position = projectedPos;
            // With disableOnCheck set, the area stops checking after its first hit.
            if (this.disableOnCheck) this.enabled = false;
        }
    }
}
