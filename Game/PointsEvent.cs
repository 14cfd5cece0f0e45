using UnityEngine;

[System.Serializable]
public class PointsEvent : SwarmItem
{ 
    /// <summary>
    /// Each value indexes animTypeName, animTypeScale, animTypeColor and animTypeOuterColor by
    /// ordinal, so those arrays must keep one entry per value in this order; adding a value without
    /// extending them throws IndexOutOfRangeException.
    /// </summary>
    [System.Serializable]
    public enum AnimType {STANDARD_NOFADE, STANDARD, JUMP_KILL, BILLIARD_SHOT, SQUASH_KILL, VIKING_CATAPULTED, VIKING_PROJECTILE, GOAL, VEHICLE_KNOCKED_DOWN_EVENT, SUM, 
        TROPHY_EVENT, RARE_TROPHY_EVENT, XRARE_TROPHY_EVENT, LEGENDARY_TROPHY_EVENT, REINFORCEMENTS, };
    
    [System.NonSerialized]
    public static float minPointsWidth = 24.0f;                             // minimum width that the points must be
    [System.NonSerialized]
    public static float minPointsHeight = 10.0f;                             // minimum height that the points must be
    [System.NonSerialized]
    public static float pointEventWrapSize = 6.5f;                            // wrap char width for the points event

    /// <summary>
    /// Several types share one clip name, e.g. JUMP_KILL and BILLIARD_SHOT both play "Standard",
    /// and GOAL plays "Vehicle_Unbalanced" like VEHICLE_KNOCKED_DOWN_EVENT.
    /// </summary>
    [System.NonSerialized]
    public static string[] animTypeName = {"Standard_NoFade", "Standard", "Standard", "Standard", "Squash", "Catapult", "VikingProjectile", "Vehicle_Unbalanced", "Vehicle_Unbalanced", "Sum", 
        "Trophy", "Trophy", "Trophy", "Trophy", "Reinforcements"};
    [System.NonSerialized]
    public static int[] animTypeScale = { 3, 3, 3, 3, 3, 3, 3, 3, 3, 5, 3, 3, 3, 3, 3 };

    [UnityEngine.HideInInspector]
    public Transform trans;
    
    public float playbackSpeed = 1.0f;
            
    Animation anim;
    TextMesh textMesh;
    int textWidth;
    int textHeight;
	Transform bgTrans;
    GameObject numberPivot;
    Vector3 numberPivotDefScale;

    Color initColor;
    Color initOuterColor;
    float initLocalHeight;

    public Color[] animTypeColor = {Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, 
        Color.white, Color.white, Color.white, Color.white, Color.white};
    public Color[] animTypeOuterColor = {Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, 
        Color.white, Color.white, Color.white, Color.white, Color.white};

    public SwarmItem linkObj;
    Transform linkObjParent;

    // A MonoBehaviour should have only one instance of an Awake function or Start function
    // When two scripts have a function with the same method signature (public void Awake()) 
    // that conflicts, and only one Awake is called by Unity. So, rename these methods
    public override void InitOnce()
    {
        // trans doubles as the "already initialised" flag, so this body runs once even though
        // ReInit calls InitOnce every time an item leaves the pool.
        if (trans == null)
        {
            trans = transform;
            anim = animation;

            Transform npTransform = trans.Find("NumberPivot");
            if (npTransform)
            {
                numberPivot = npTransform.gameObject;
                numberPivotDefScale = npTransform.localScale;

                Transform transform = npTransform.Find("Number");
                // When "Number" or ConstData.instance is absent, textMesh stays null and ReInit,
                // SetText and SetFinalText only log instead of updating.
                if (transform && ConstData.instance)
                {
                    textMesh = ConstData.instance.OverrideFont(transform.GetComponent(typeof(TextMesh)) as TextMesh);
                    initLocalHeight = textMesh.transform.localPosition.y;
                    initColor = textMesh.renderer.material.color;
                    initOuterColor = textMesh.renderer.material.GetColor("_OuterColor");
                }
            }

            linkObjParent = trans.Find("LinkObj");
            bgTrans = trans.Find("EstrellitasParaPuntos");
        }
    }

    public override void Start()
    {
        // A null manager means the item was placed in the scene rather than spawned by the pool,
        // so it registers itself with the manager before its first ReInit.
        if (_swarmItemManager == null)
        {
            InitOnce();
            _swarmItemManager = SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR);
            _swarmItemManager.AddExternalItem(gameObject, 0);
            ReInit(trans.position, string.Empty, AnimType.STANDARD, true);
        }
    }

    public virtual void ReInit(Vector3 pos3D, string text, AnimType animType, bool autoKill)
    {
        ReInit(pos3D, text, animType, autoKill, null);
    }

    public virtual void ReInit(Vector3 pos3D, string text, AnimType animType, bool autoKill, SwarmItem linkObj)
    {
        float scale = 3.5f;

        InitOnce();

        if (textMesh == null)
        {
            Debug.Log ("ReInit: null textMesh");
        }
        else
        {
			// Left-handed profiles mirror the popup by negating only the x scale.
			float rightHandedScale = SaveData.instance.CurrentProfile().IsRightHanded() ? 1.0f : -1.0f;

			// Set the size of the text mesh
			float realTextSize;
			float localTextOffset;

			// The three assignments below apply the same per-type scale to x, y and z, with x
			// possibly mirrored.
			float xScale = animTypeScale[(int)animType] * rightHandedScale;
			trans.localScale = new Vector3(xScale, trans.localScale.y, trans.localScale.z);
			trans.localScale = new Vector3(trans.localScale.x, animTypeScale[(int) animType], trans.localScale.z);
			trans.localScale = new Vector3(trans.localScale.x, trans.localScale.y, animTypeScale[(int) animType]);


            // Stop punch scale-rot animations since he might be reused from the pool
            iTween.StopByName(numberPivot, "PunchScale");
            iTween.StopByName(numberPivot, "PunchRot");
			
            // Set text and color
            textMesh.text = text;
            realTextSize = TextWrapper.WrapTextMesh(textMesh, pointEventWrapSize, false);
            // Shifting the pivot down by half the wrapped height centres multi-line text
            // vertically, e.g. a height of 4 puts the pivot at -2.
            localTextOffset = -realTextSize*0.5f;

            numberPivot.transform.localPosition = new Vector3(numberPivot.transform.localPosition.x, localTextOffset, numberPivot.transform.localPosition.z);
            textMesh.transform.localPosition = Vector3.zero;
			
            textMesh.renderer.material.color = animTypeColor[(int)animType]; 
            textMesh.renderer.material.SetColor("_OuterColor", animTypeOuterColor[(int)animType]);

            // Estrellitas
            textWidth = (int)scale;  
            textHeight = (int)scale;
   
            // SUM popups skip the push-apart pass against other popups but are still clamped to
            // the screen.
            SetPos(pos3D, animType != AnimType.SUM);

            // Set anim
            SetAnim(animTypeName[(int) animType], autoKill);

            // Link
            Link(linkObj);
        }
    }
    
    // Separates the given PointsEvent from another PointsEvent
    public virtual bool OnCollide(System.Object _obj, System.Object _data)
    {
        // ForAllActiveItems also visits this popup itself, so self-pairs are skipped.
        if (_obj != _data)
        {
            PointsEvent pem = _data as PointsEvent;
            PointsEvent otherPem = _obj as PointsEvent;
            
            // Separate items by pushing them in the necessary direction
            Vector3 delta3D = pem.trans.position - otherPem.trans.position;
            float distance = delta3D.magnitude;
            // Popups are kept at least twice the text width apart; with textWidth 3 a pair 4 units
            // apart is pushed 2 more units along their separating direction.
            float spaceNeeded = 2 * textWidth;
            
            // Coincident popups have no direction to push along, so this one is stacked straight
            // above the other.
            if (distance != 0)
            {
                if (distance >= spaceNeeded)
                {
                    // Do nothing. We're fine.
                }
                else
                {
                    // Push i away from j
                    pem.trans.position += delta3D/distance*(spaceNeeded-distance);
                }
            }
            else
            {
                // Put one on top of the other
                pem.trans.position += Vector3.up*spaceNeeded;    
            }            
        }
        
        // Returning false is passed back to ForAllActiveItems on every visit.
        return false;
    }
    
    // Does the collision with other templates
    public virtual void Collide()
    {
        SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR).ForAllActiveItems(OnCollide, this, 0);
    }

    // Sets the position of the number
    public virtual void SetPos(Vector3 pos3D, bool collideAgainstOtherMsg)
    {
        // This is a 3D item, because it must collide with other 3D items. If it has not been projected, we must project it
        if (pos3D.z != 0) pos3D = InputMgr.instance.GetProjectedPos(pos3D, 0.0f);
        trans.position = pos3D;

        // Separation runs before clamping so a popup pushed off screen by a neighbour is pulled
        // back in.
        if (collideAgainstOtherMsg) Collide();

        // The floor is whichever is higher, the screen bottom or one unit above the water.
        float minY = Mathf.Max(InputMgr.instance.bottomY, InputMgr.instance.waterHeight + 1.0f);

        // Check and recover from collision against walls
        float x0 = pos3D.x - textWidth * 0.5f;
        if (x0 < InputMgr.instance.leftMostX)
        {
            trans.position += new Vector3(InputMgr.instance.leftMostX - x0, 0.0f, 0.0f);
        }

        float x1 = pos3D.x + textWidth * 0.5f;
        if (x1 > InputMgr.instance.rightMostX)
        {
            trans.position -= new Vector3(x1 - InputMgr.instance.rightMostX, 0.0f, 0.0f);
        }

        // Check and recover from collision against floor and screen top
        float y0 = pos3D.y - textHeight;
        float y1 = pos3D.y + textHeight;
        if (y0 < minY)
        {
            trans.position += new Vector3(0.0f, minY - y0, 0.0f);
        }

        if (y1 > InputMgr.instance.topY)
        {
            trans.position -= new Vector3(0.0f, y1 - InputMgr.instance.topY, 0.0f);
        }
    }

    // Sets the number
    public virtual void SetText(string newText)
    {
        if (textMesh == null)
        {
            Debug.Log ("SetText: null textMesh");
        }
        else
        {
            textMesh.text = newText;

            // When the text is set we must wrap it again and recenter the pivot
            float realTextSize = TextWrapper.WrapTextMesh(textMesh, pointEventWrapSize, false);
            float localTextOffset = -realTextSize * 0.5f;

            numberPivot.transform.localPosition = new Vector3(numberPivot.transform.localPosition.x, localTextOffset, numberPivot.transform.localPosition.z);
            textMesh.transform.localPosition = Vector3.zero;

            PunchRotScale();
        }
    }

    // PunchScale and Rotation
    public virtual void PunchRotScale()
    {
        iTween.StopByName(numberPivot, "PunchScale");
        iTween.StopByName(numberPivot, "PunchRot");
        
        Vector3 scaleiTweenValue = new Vector3();
        scaleiTweenValue.x = Random.Range(0.9f, 0.95f);
        // Scale and rotation are reset to their defaults before each punch, so a punch stopped
        // midway never leaves a distorted pivot as the new base.
        numberPivot.transform.localScale = numberPivotDefScale;
        iTween.PunchScale(numberPivot, iTween.Hash("x", scaleiTweenValue.x, "y", scaleiTweenValue.x, "name", "PunchScale", "time", 0.75f));
        
        scaleiTweenValue.x = 0;
        scaleiTweenValue.y = 0;
        scaleiTweenValue.z = Random.Range(-0.5f, 0.5f);
        numberPivot.transform.localEulerAngles = Vector3.zero;
        iTween.PunchRotation(numberPivot, iTween.Hash("z", scaleiTweenValue.z, "name", "PunchRot", "time", 0.75f));
        
        // If the item has life span left, we must extend it to fit the effect 
        if (_lifeSpanLeft > 0)
        {
            // A live popup is given at least one second so the 0.75 s punch can finish; e.g. 0.3 s
            // left becomes 1.0, and 2.0 becomes 2.1.
            _lifeSpanLeft = Mathf.Max(_lifeSpanLeft + 0.1f, 1.0f);
        }
    }

    // Links an object with a PointsEvent. This object will be get into the "LinkObj" hierarchy
    public virtual void Link(SwarmItem _linkObj)
    {
        // Any previously attached item is kill-requested first, so a popup owns at most one linked
        // item.
        DestroyLinkObj();
        linkObj = _linkObj;
        if (linkObj)
        {
            // Falls back to the popup root when the prefab lacks a "LinkObj" child.
            linkObj.transform.parent = linkObjParent ? linkObjParent : trans;
            linkObj.transform.localPosition = Vector3.zero;
            linkObj.transform.localEulerAngles = Vector3.zero;
            linkObj.transform.localScale = Vector3.one;
        }
    }
    
    public virtual void DestroyLinkObj()
    {
        if (linkObj != null)
        {
            linkObj.RequestKill();
            linkObj = null;
        }
    }

    // The text and the bg will do the indicated anim
    public virtual void SetAnim(string anm, bool autoKill)
    {
        anim.Play(anm);
        // Sampling applies the first frame now, so a pooled popup does not show a frame of its
        // previous animation.
        anim.Sample();
        AnimationState animState = anim[anm];
        animState.speed = playbackSpeed;

        // If autoKill = true, we are going to set the LifeSpanLeft from the anim's length 
        if (autoKill) _lifeSpanLeft = 0.1f + (animState.length / playbackSpeed);

    }

    // The text and the bg will do the indicated anim
    public virtual void CrossFadeAnim(string anm, float crossFade, bool autoKill)
    {
        anim.CrossFade(anm, crossFade);
        AnimationState animState = anim[anm];
        animState.speed = playbackSpeed;

        // If autoKill = true, we are going to set the LifeSpanLeft from the anim's length
        if (autoKill) _lifeSpanLeft = 0.1f + (animState.length / playbackSpeed);
    }

    // Does the final number appear with the given text and the emitter kills itself when the fadeOut is finished
    public virtual void SetFinalText(string newText)
    {
        if (textMesh == null)
        {
            Debug.Log ("SetFinalText: null textMesh");
        }
        else
        {
            textMesh.text = newText;
            
            // When the text is set we must wrap it again and recenter the pivot
            float realTextSize = TextWrapper.WrapTextMesh(textMesh, pointEventWrapSize, false);
            float localTextOffset = -realTextSize * 0.5f;
            
            numberPivot.transform.localPosition = new Vector3(numberPivot.transform.localPosition.x, localTextOffset, numberPivot.transform.localPosition.z);
            textMesh.transform.localPosition = Vector3.zero;
            
            CrossFadeAnim("FadeOut", 0.1f, true);
        }
    }

    public override void Clear()
    {
        base.Clear();
        ClearPointsEvent();
    }
    
    public virtual void ClearPointsEvent()    
    {
        // Stop punch scale-rot animations since he might be reused from the pool
        if (typeof(iTween) != null)     // To avoid error on exit
        {
            if (numberPivot != null)
            {
                iTween.StopByName(numberPivot, "PunchScale");
                iTween.StopByName(numberPivot, "PunchRot");
            }
        }
        DestroyLinkObj();
    }
};
