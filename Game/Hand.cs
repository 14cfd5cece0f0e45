/// <summary>
/// Drives a hand model through named animation clips (CatapultInit, CatapultEnd, Clic, Take 001,
/// Zoom) and plays menu push and release sounds with them. It can also reparent its parent
/// transform under a target and reset a spring joint onto a rigidbody. In the Press, ClickLoop and
/// Zoom methods, a speed of 0 uses Play plus Sample so the pose is applied without advancing, and a
/// negative speed runs the clip backwards.
/// </summary>
[System.Serializable]
public class Hand : UnityEngine.MonoBehaviour
{
	public float spring;

	public float damper;

	private UnityEngine.SpringJoint spJoint;

	private int timer;

	private bool instancedMaterial;

	private UnityEngine.Rigidbody targetRigidbody;

	public Hand()
	{
		spring = 3;
		damper = 0.1f;
		timer = 1;
	}

	public virtual void Start()
	{
	}
	
	public virtual void LinkTo (UnityEngine.Transform target)
	{
		// Moves the hand's parent, not the hand itself, so the hand must have a parent. That
		// parent is then placed at the target's origin.
		transform.parent.parent = target;
		transform.parent.localPosition = UnityEngine.Vector3.zero;
	}
	
	public virtual void Unlink()
	{
		this.transform.parent.parent = null;
	}
	
	public virtual void OnDestroy()
	{
		this.Unlink(  );
		if ( this.instancedMaterial )
		{
			this.instancedMaterial = false;
		}
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void UpdateSpring()
	{
		// The joint is disconnected while the hand is moved, then reconnected with the current
		// spring and damper. For a target at y = 2, the hand ends up at y = 1.5.
		this.spJoint.connectedBody = null;
		this.transform.position = this.targetRigidbody.transform.position;
		float y = this.transform.position.y - 0.5f;
		UnityEngine.Vector3 position = this.transform.position;
		position.y = y;
		this.transform.position = position;
		this.spJoint.spring = this.spring;
		this.spJoint.damper = this.damper;
		this.spJoint.connectedBody = this.targetRigidbody;
	}
	
	public virtual void Press()
	{
		this.Press( 1f );
	}
	
	public virtual void Press(float speed)
	{
		if ( speed == 0 )
		{
			this.animation.Play( "CatapultInit" );
			this.animation.Sample();
		}
		else
		{
			this.animation.CrossFade( "CatapultInit", 0.1f );
			AudioMgr.instance.PlayClip( SoundType.MENU_PUSH );
		}
		this.animation[ "CatapultInit" ].speed = speed;
	}
	
	public virtual float GetPressTime()
	{
		// Returns the clip's full length, not adjusted by the speed given to Press.
		return this.animation[ "CatapultInit" ].clip.length;
	}
	
	public virtual  float PressAnimTime()
	{
		return this.animation[ "CatapultInit" ].clip.length;
	}
	
	public virtual void Release()
	{
		this.animation.CrossFade( "CatapultEnd", 0.1f );
		AudioMgr.instance.PlayClip( SoundType.MENU_RELEASE );
	}
	
	public virtual float ReleaseAnimTime()
	{
		return this.animation[ "CatapultEnd" ].clip.length;
	}
	
	public virtual void OnPress()
	{
		AudioMgr.instance.PlayClip( SoundType.MENU_PUSH );
	}
	
	public virtual void OnRelease()
	{
		AudioMgr.instance.PlayClip( SoundType.MENU_RELEASE );
	}
	
	public virtual void ClickLoop()
	{
		this.ClickLoop( 1f );
	}
	
	public virtual  void ClickLoop(float _speed)
	{
		if ( this.animation != null )
		{
			if ( _speed == 0 )
			{
				this.animation.Play( "Clic" );
				this.animation.Sample();
				this.animation[ "Clic" ].speed = _speed;
			}
			else
			{
				this.animation.CrossFade( "Clic", 0.1f );
			}
			this.animation[ "Clic" ].speed = _speed;
		}
	}
	
	public virtual float ClickLoopDuration()
	{
		return this.animation[ "Clic" ].clip.length;
	}
	
	public virtual void Idle()
	{
		this.animation.CrossFade( "Take 001", 0.1f );
	}
	
	public virtual void Zoom(float speed)
	{
		if ( speed == 0 )
		{
			this.animation.Play( "Zoom" );
			this.animation.Sample();
		}
		else
		{
			this.animation.CrossFade( "Zoom", 0.1f );
		}
		this.animation[ "Zoom" ].speed = speed;
	}
	
	public virtual void Zoom()
	{
		this.Zoom( 1f );
	}
	
	public virtual void ZoomIn()
	{
		this.Zoom( 1f );
	}
	
	public virtual void ZoomOut()
	{
		// Speed -1 plays the Zoom clip in reverse.
		this.Zoom( -1f );
	}
	
	public virtual void Main()
	{
	}
}
