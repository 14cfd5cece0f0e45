using System;
using UnityEngine;

/// <summary>
/// The princess on the fortress (its child "Princess"). The fortress and the tutorials switch her
/// between idle, talking and panic; the berserker booster makes her throw things at the attackers
/// in range of the fortress for a while.
/// </summary>
[Serializable]
public class Princess : MonoBehaviour
{
	[Serializable]
	public enum PrincessState
	{
		IDLE,
		TALK,
		TO_PANIC,
		PANIC,
		BERSERKER
	}

	public PrincessState state = PrincessState.IDLE;
	public float berserkerTime = 8.0f;
	public float throwInterval = 0.4f;
	/// <summary>The throwing hand; the princess herself when unset.</summary>
	public Transform hand;

	private Animation anim;
	private float berserkerTimer;
	private float throwTimer;

	public virtual void Awake()
	{
		anim = GetComponentInChildren(typeof(Animation)) as Animation;
	}

	public virtual void Play(string clip, float blend)
	{
		if (anim && anim[clip])
			anim.CrossFade(clip, blend);
	}

	public virtual void StartIdle()
	{
		state = PrincessState.IDLE;
		Play("Idle", 0.2f);
	}

	public virtual void StartTalk()
	{
		state = PrincessState.TALK;
		Play("Talk", 0.1f);
	}

	public virtual void StartPanic(bool scream)
	{
		state = PrincessState.PANIC;
		Play("Panic", 0.2f);
		if (scream)
			Scream();
	}

	/// <summary>Turns to panic: the transition clip, then the panic loop.</summary>
	public virtual void StartToPanic(bool scream)
	{
		state = PrincessState.TO_PANIC;
		Play("ToPanic", 0.1f);
		if (anim && anim["Panic"])
			anim.CrossFadeQueued("Panic", 0.1f);
		if (scream)
			Scream();
	}

	public virtual void Scream()
	{
		if (AudioMgr.instance)
			AudioMgr.instance.PlayClip(SoundType.PRINCESS_SCREAM, transform.position.x);
	}

	public virtual void StartBerserker()
	{
		state = PrincessState.BERSERKER;
		berserkerTimer = berserkerTime;
		throwTimer = 0;
		Play("Berserker", 0.1f);
	}

	public virtual void Update()
	{
		if (state != PrincessState.BERSERKER)
			return;
		berserkerTimer -= Time.deltaTime;
		if (berserkerTimer <= 0) {
			StartPanic(false);
			return;
		}
		throwTimer -= Time.deltaTime;
		if (throwTimer <= 0) {
			throwTimer = throwInterval;
			ThrowAtTarget();
		}
	}

	public static bool ValidBerserkerTarget(ColObject obj)
	{
		Character character = obj as Character;
		return character && character.IsValidBerserkerTarget();
	}

	/// <summary>Throws one projectile at an attacker within range of the fortress.</summary>
	public virtual bool ThrowAtTarget()
	{
		float range = ConstData.instance ? ConstData.instance.berserkerMaxAttackRange : 30.0f;
		float x = Fortress.instance ? Fortress.instance.GetPos().x : transform.position.x;
		ColObject target = Util.FindCharNearby(x - range * 0.5f, range, ValidBerserkerTarget);
		if (!target)
			return false;
		PrincessProjectile projectile = PrincessProjectile.Spawn();
		if (!projectile)
			return false;
		projectile.transform.position = (hand ? hand : transform).position;
		projectile.Initialize(target.GetAttackPos(), target.transform);
		projectile.StartFlying();
		return true;
	}
}
