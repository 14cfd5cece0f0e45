/*
 * Places objects on the surface of the "Ground" layer in the editor by casting rays straight down.
 * It moves this object and, optionally, each child to the hit height, and turns this object's up
 * or forward axis to match the surface normal. OnDrawGizmos runs the mapping again when the object
 * moves or after a countdown; Start removes the component once play begins.
 */
using UnityEngine;

public class MapTrapsToGround : MonoBehaviour
{

    private Vector3 lastPos;

    public bool updatePos = true;
    public bool updateUp = true;
    public bool updateChildren = true;
    public MapUpVector upVector = MapUpVector.Y_UP;

    int frameCount = 120;

    public virtual void Awake() => lastPos = transform.position;

    /// <summary>
    /// Destroying the component at start limits the mapping to editor time.
    /// </summary>
    public virtual void Start() => Destroy(this);

    [ContextMenu("Map to ground")]
    public virtual bool Map2Ground()
    {
        Map2Ground(transform);
        return false;
    }

    public virtual void Map2Ground(Transform child)
    {
        if (updateChildren)
        {
            for (int i = 0; i < child.childCount; i++)
                Map2Ground(child.GetChild(i));
        }

        if (updatePos || updateUp)
        {
            RaycastHit hit = new RaycastHit();
            Vector3 origPos = child.position;
            // The ray starts 2500 units above and reaches 5000, so ground within 2500 units above
            // or below the object is found.
            origPos.y += 2500;
            if (Physics.Raycast(origPos, Vector3.down, out hit, 5000, 1 << LayerMask.NameToLayer("Ground")))
            {
                if (updatePos)
                {
                    // Sinks the object 0.05 below the hit point.
                    float newY = hit.point.y - 0.05f;
                    Vector3 pos = child.position;
                    pos.y = newY;
                    child.position = pos;
                }

                if (updateUp)
                {
                    // The normal is flattened onto the XY plane; with normal (0.6, 0.8, 0) and
                    // negative x scale it becomes (-0.6, 0.8, 0). This reorients the root
                    // transform, not the child passed in.
                    Vector3 dir = hit.normal; dir.z = 0; dir = dir.normalized;
                    if (transform.localScale.x < 0) dir.x = -dir.x;
                    switch (upVector)
                    {
                        case MapUpVector.Y_UP:
                            transform.up = dir;
                            break;
                        case MapUpVector.Z_UP:
                            transform.forward = dir;
                            break;
                    }
                }
            }
        }
    }

    public virtual void OnDrawGizmos()
    {
        if (updatePos || updateUp)
        {
            frameCount--;
            // Remaps when the object has moved or the countdown runs out, then sets a new
            // countdown of 25 to 34 gizmo draws.
            if (frameCount <= 0 || transform.position != lastPos)
            {
                frameCount = Random.Range(25, 35);
                lastPos = transform.position;
                Map2Ground(transform);
            }
        }
    }
}
