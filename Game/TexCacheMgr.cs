/*
 * Passes its materials to GlobalObj, creating it if needed, sets up the texture cache and then
 * destroys its own object.
 */
using UnityEngine;

public class TexCacheMgr : MonoBehaviour
{
    public Material[] material;

    public virtual void Awake()
    {
        GlobalObj global = GlobalObj.ForceGlobalObjCreation();

        if (global != null)
        {

            global.SetupMaterials(material);
            global.SetupTexCache();
        }

        // The object is removed even when no GlobalObj could be obtained.
        Destroy(gameObject);
    }
}
