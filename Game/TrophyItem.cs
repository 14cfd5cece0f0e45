/*
 * Trophy pickup that draws itself on a quad mesh built in Awake and rebuilt or re-skinned by
 * ReInit, with its material shared per trophy type through GlobalObj. Start registers the item
 * with the PickObjMgr under a type index taken from the trophy enum, keeping the placed transform
 * across registration. Picking it up, or a runner releasing it, goes through OnPickObjPicked,
 * which counts the stat, saves the trophy and may show an event and switch to event mode. The mode
 * field gates SetStdMode, StartIconMode and StartEventMode, so each acts only when entering a new
 * mode, and Clear returns the item to standard mode.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

/// <summary>
/// Trophy pickup with its own quad mesh; it switches between world, menu icon and event display.
/// </summary>
[System.Serializable]
public class TrophyItem : PickObject
{
    [Serializable]
    public enum TrophyMode
    {
        STD_MODE,
        ICON_MODE,
        EVENT_MODE,
        COUNT
    }

    /// <summary>
    /// Used as an index into GlobalObj.trophyMaterial and compared against the length of
    /// GlobalObj.instance.trophyData, and it offsets the pick object type.
    /// </summary>
    public Profile.Trophy trophyType;
    public UnityEngine.Texture2D tex;
    public UnityEngine.Texture2D alphaTex;
    private UnityEngine.Mesh trophyMesh;
    private TrophyItem.TrophyMode mode;
    private bool iconMode;
    private UnityEngine.Material iconMaterial;
    private bool eventMode;
    private UnityEngine.Material eventMaterial;
    /// <summary>
    /// Starting in STD_MODE means a SetStdMode from Clear on a fresh trophy does nothing until
    /// another mode has been entered.
    /// </summary>
    public TrophyItem() => this.mode = TrophyItem.TrophyMode.STD_MODE;
    [NonSerialized]
    public static float trophySize = 1.5f;
    /// <summary>
    /// Carried state is reset and the state set to NONE before any event runs, and the picked stat
    /// grows by one on every call.
    /// </summary>
    public override void OnPickObjPicked()
    {
        SaveData.instance.AddItemsPickedStat(1);
        base.ResetCarried();
        this.state = PickObject.PickObjState.NONE;
        // Trophies with no trophyData entry skip the on-screen event but are still saved.
        if ((int)this.trophyType < ((System.Array)GlobalObj.instance.trophyData).Length)
        {
            UnityEngine.Vector3 position;
            position = default(UnityEngine.Vector3);
            UnityEngine.Vector3 vector = Fortress.instance.GetPos();
            // Trophies past the fortress show their event 15 above the fortress, others 10 above
            // themselves.
            if (this.trans.position.x >= vector.x)
            {
                position = vector;
                position.y = position.y + 15f;
            }
            else
            {
                position = this.trans.position;
                position.y = position.y + 10f;
            }
            GlobalObj.instance.OnTrophy(position, this);
            this.StartEventMode();
        }
        // The trophy is saved and the coin sound forced even when the index check above skipped
        // the event.
        SaveData.instance.AddTrophy(this.trophyType);
        AudioMgr.instance.ForcePlayClip(SoundType.COIN);
    }
    /// <summary>
    /// The mesh is built before pickObjType is set from the trophy enum, and rotation is turned off
    /// for every trophy.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        this.CreateMesh();
        this.rotate = false;
        this.pickObjType = (PickObjMgr.PickObjectPropType)this.Trophy2PickObjType();
    }
    /// <summary>
    /// Type index is 11 plus the trophy enum, so trophy 0 maps to 11.
    /// </summary>
    public virtual int Trophy2PickObjType()
    {
        return UnityScript.Lang.UnityBuiltins.parseInt(11) + UnityScript.Lang.UnityBuiltins.parseInt((int)this.trophyType);
    }
    /// <summary>
    /// Registration happens only when no manager is set yet and the item is not a fake pick object,
    /// and only that path calls ReInit here.
    /// </summary>
    public override void Start()
    {
        base.Start();
        if (_swarmItemManager == null && !this.fakePickObj)
        {
            UnityEngine.Vector3 position = this.transform.position;
            UnityEngine.Quaternion rotation = this.transform.rotation;
            UnityEngine.Vector3 localScale = this.transform.localScale;
            UnityEngine.Transform parent = this.transform.parent;
            _swarmItemManager = PickObjMgr.GetMgr();
            // For example, trophy value 2 registers under type index 13.
            _swarmItemManager.AddExternalItem(gameObject, this.Trophy2PickObjType());
            this.transform.position = position;
            this.transform.rotation = rotation;
            this.transform.localScale = localScale;
            this.transform.parent = parent;
            this.ReInit();
        }
    }
    /// <summary>
    /// The shortcut needs all three at once: a mesh from an earlier call, a shared material for
    /// this trophy type and a renderer.
    /// </summary>
    public virtual void CreateMesh()
    {
        // Already built: only the shared material is reapplied, so Recycle adds no second
        // MeshFilter or MeshRenderer.
        if (this.trophyMesh != null && GlobalObj.trophyMaterial[(int)this.trophyType] != null && renderer)
        {
            renderer.sharedMaterial = GlobalObj.trophyMaterial[(int)this.trophyType];
            return;
        }
        this.trophyMesh = new UnityEngine.Mesh();
        this.trophyMesh.name = gameObject.name;
        // Quad spans ±trophySize, so 3x3 units at 1.5, facing -z.
        this.trophyMesh.vertices = new UnityEngine.Vector3[]{new UnityEngine.Vector3(-TrophyItem.trophySize, -TrophyItem.trophySize, 0), new UnityEngine.Vector3(TrophyItem.trophySize, -TrophyItem.trophySize, 0), new UnityEngine.Vector3(TrophyItem.trophySize, TrophyItem.trophySize, 0), new UnityEngine.Vector3(-TrophyItem.trophySize, TrophyItem.trophySize, 0)};
        // UVs follow vertex order, so the whole texture stretches once across the quad with its
        // bottom-left at the first vertex.
        this.trophyMesh.uv = new UnityEngine.Vector2[]{new UnityEngine.Vector2(0, 0), new UnityEngine.Vector2(1, 0), new UnityEngine.Vector2(1, 1), new UnityEngine.Vector2(0, 1)};
        // Two triangles 0-1-2 and 0-2-3 cover the quad.
        this.trophyMesh.SetTriangles(new int[]{0, 1, 2, 0, 2, 3}, 0);
        UnityEngine.MeshFilter meshFilter = (UnityEngine.MeshFilter)gameObject.AddComponent(typeof(UnityEngine.MeshFilter));
        if (meshFilter)
        {
            meshFilter.sharedMesh = this.trophyMesh;
        }
        UnityEngine.MeshRenderer meshRenderer = (UnityEngine.MeshRenderer)gameObject.AddComponent(typeof(UnityEngine.MeshRenderer));
        // InitMaterials runs before the lookup so the shared material for this trophy type can be
        // read right after.
        if (meshRenderer)
        {
            // Materials are shared per trophy type through GlobalObj.
            GlobalObj.InitMaterials(this.trophyType, this.tex, this.alphaTex);
            meshRenderer.sharedMaterial = GlobalObj.trophyMaterial[(int)this.trophyType];
        }
    }
    /// <summary>
    /// Called from Start after registration and from Recycle, so a reused trophy gets its material
    /// back and is active again.
    /// </summary>
    public override void ReInit()
    {
        this.CreateMesh();
        gameObject.SetActive(true);
    }
    public override void Recycle()
    {
        base.Recycle();
        this.ReInit();
    }
    public override void Clear()
    {
        base.Clear();
        this.ClearTrophyItem();
    }
    public virtual void ClearTrophyItem()
    {
        this.SetStdMode();
    }
    /// <summary>
    /// A release by a runner goes straight to the pickup handling, with no drop or flight.
    /// </summary>
    public override void StartReleased(Runner runner, float offset)
    {
        this.OnPickObjPicked();
    }
    /// <summary>
    /// Leaving icon mode unparents, restores unit scale and the items layer.
    /// </summary>
    public virtual void SetStdMode()
    {
        // Calls made while already in standard mode are ignored.
        if (this.mode != TrophyItem.TrophyMode.STD_MODE)
        {
            this.mode = TrophyItem.TrophyMode.STD_MODE;
            // Only the layer depends on a GlobalObj instance; scale, parent and material are reset
            // either way.
            if (GlobalObj.instance != null)
            {
                gameObject.layer = GlobalObj.instance.itemsLayer;
            }
            this.trans.localScale = UnityEngine.Vector3.one;
            this.trans.parent = null;
            if (renderer != null)
            {
                renderer.sharedMaterial = GlobalObj.trophyMaterial[(int)this.trophyType];
            }
        }
    }
    /// <summary>
    /// The item sits at the parent origin with no local rotation and uniform scale; at scale 0.5
    /// the 1.5 half-size quad spans 1.5 units in parent space.
    /// </summary>
    public virtual void StartIconMode(UnityEngine.Transform parentTrans, float scale, bool enabled)
    {
        TrophyItem trophyItem = this;
        // A second call while in ICON_MODE changes nothing, not even the tint asked for by
        // enabled.
        if (this.mode != TrophyItem.TrophyMode.ICON_MODE)
        {
            gameObject.layer = GlobalObj.instance.handlesLayer;
            this.trans.localScale = UnityEngine.Vector3.one;
            this.mode = TrophyItem.TrophyMode.ICON_MODE;
            this.trans.parent = parentTrans;
            this.trans.localPosition = UnityEngine.Vector3.zero;
            this.trans.localEulerAngles = UnityEngine.Vector3.zero;
            this.trans.localScale = new UnityEngine.Vector3(scale, scale, scale);
            trophyItem.SetIconMaterial(enabled);
        }
    }
    /// <summary>
    /// The shader lookup and texture setup run only while iconMaterial is still null; after that
    /// only the tint and assignment repeat.
    /// </summary>
    private void SetIconMaterial(bool enabled)
    {
        if (this.iconMaterial == null)
        {
            this.iconMaterial = new UnityEngine.Material(UnityEngine.Shader.Find("viking/Menu/Selectable_Clipped_alphatex"));
            if (this.iconMaterial != null)
            {
                this.iconMaterial.SetTexture("_MainTex", this.tex);
                this.iconMaterial.SetTexture("_AlphaTex", this.alphaTex);
                // The per-instance icon material is built once and then tinted black when disabled
                // or white when enabled.
                this.iconMaterial.SetVector("_AlphaRange", new UnityEngine.Vector4(-350f, -250f, 90f, 125f));
            }
        }
        if (this.iconMaterial != null)
        {
            // Disabled icons are tinted black and enabled ones white on the same material, so
            // switching costs no new material.
            this.iconMaterial.SetColor("_TintColor", enabled == false ? UnityEngine.Color.black : UnityEngine.Color.white);
            if (renderer != null)
            {
                renderer.sharedMaterial = this.iconMaterial;
            }
        }
    }
    /// <summary>
    /// Reached from OnPickObjPicked right after GlobalObj.instance.OnTrophy, and only for trophies
    /// within the trophyData range.
    /// </summary>
    public virtual void StartEventMode()
    {
        if (this.mode != TrophyItem.TrophyMode.EVENT_MODE)
        {
            this.mode = TrophyItem.TrophyMode.EVENT_MODE;
            // The event material is assigned only when it is first created; later entries into
            // event mode do not reapply it.
            if (this.eventMaterial == null)
            {
                UnityEngine.Shader shader = UnityEngine.Shader.Find("viking/Menu/Text_BG_AlphaTex");
                this.eventMaterial = new UnityEngine.Material(shader);
                if (this.eventMaterial != null)
                {
                    this.eventMaterial.SetTexture("_MainTex", this.tex);
                    this.eventMaterial.SetTexture("_AlphaTex", this.alphaTex);
                    this.eventMaterial.SetColor("_AddColor", new UnityEngine.Color(0, 0, 0, 0));
                    this.eventMaterial.SetColor("_TintColor", UnityEngine.Color.white);
                    this.renderer.sharedMaterial = this.eventMaterial;
                }
            }
        }
    }
    public override void FrameLateUpdate()
    {
        if (!this.iconMode)
        {
            base.FrameLateUpdate();
        }
    }
    /// <summary>
    /// Two slots, the same count as Sheep returns.
    /// </summary>
    public override int ItemSlotCount()
    {
        return 2;
    }
    public override PickObject.PickObjLevelEndPolicy LevelEndPolicy()
    {
        return PickObject.PickObjLevelEndPolicy.IGNORE;
    }
}
