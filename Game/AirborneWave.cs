/*
 * Sets up a formation of airborne enemies. InitializeObjs finds each object's Airborne component
 * and hands it curve, sine and offset parameters. Each pair of "1"/"2" settings is interpolated
 * across the formation by object index, unless per-object offset arrays are present, in which case
 * those offsets win. Start and ReInit both run this setup, but only once until Clear resets the
 * flag. The context-menu methods copy settings between parameter sets, place objects from the
 * offsets, or capture offsets from where the objects stand.
 */
using System;
using UnityEngine;

[Serializable]
public class AirborneWave : Wave {
	public VikingSpawnPoint.VikingType		vikingType = VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR;

	public	float							curveSpeed						= 1;
	public	LocomotionCurve					srcLocomotion;
	public	LocomotionCurve					targetLocomotion;

	public	float							srcSinAmplitude1;
	public	float							srcSinFrequency1;
	public	float							srcSinPhase1;
	public	Vector3							srcOffset1						= new Vector3( 0, 0, 0 );
	public	float							srcCurveFactor1;
	public	float							srcDelay1;

	public	float							srcSinAmplitude2;
	public	float							srcSinFrequency2;
	public	float							srcSinPhase2;
	public	Vector3							srcOffset2						= new Vector3( 0, 0, 0 );
	public	float							srcCurveFactor2					= 1;
	public	float							srcDelay2;

	public	float							targetSinAmplitude1;
	public	float							targetSinFrequency1;
	public	float							targetSinPhase1;
	public	Vector3							targetOffset1					= new Vector3( 0, 0, 0 );

	public	float							targetSinAmplitude2;
	public	float							targetSinFrequency2;
	public	float							targetSinPhase2;
	public	Vector3							targetOffset2					= new Vector3( 0, 0, 0 );
	public	float							targetDeltaMult					= 1;
	public	bool							backwards;

	/// <summary>
	/// Optional per-object offsets indexed like objects; entry 0 is the base and later entries are
	/// added to it in InitializeObjs. ComputeOffsetFromObjs fills it.
	/// </summary>
	public	Vector3[]						offset;
	public	Vector3[]						targetOffset;

	public	int								sampleCount						= 100;
	[NonSerialized]
	public	static	int						slot							= 0;
	public	bool							comboFormation;
	
	/// <summary>
	/// The new modifier keeps this flag apart from any inherited member of the same name;
	/// InitializeObjs sets it and ClearAirborneWave resets it.
	/// </summary>
	private	new	bool						initialized;

	[NonSerialized]
	public	static	int						drawSampleCount					= 50;
	
	public	override void			Clear() {
		base.Clear();
		ClearAirborneWave();
	}
	
	public	virtual	void		ClearAirborneWave() {
		initialized = false;
	}
	
	public override void		Start() {
		InitializeObjs( Vector3.zero );
	}

	/// <summary>
	/// InitializeObjs returns early once initialized, so the spawn offset only takes effect when
	/// Clear has run since the last setup.
	/// </summary>
	public	override void	ReInit( Vector3 offset ) { base.ReInit( offset );	InitializeObjs( offset ); }

	[ ContextMenu ("Apply values now") ]
	public virtual void	InitializeObjs( Vector3 spawnOffset ) {
		if( initialized )
			return;

		initialized = true;

		int i;

		// Object i is interpolated at t = i / objects.Length; with four objects t runs 0, 0.25,
		// 0.5, 0.75, so the second value of each pair is approached but not reached.
		float delta = 1.0f / objects.Length;
		float offsetVal = 0;

		percentage = 1.0f;

		// Wraps the shared slot counter when the remaining slots cannot hold this whole wave: with
		// 32 layer slots, slot at 30 and four objects, 2 < 4, so numbering restarts at 0.
		if( GlobalObj.instance && GlobalObj.maxLayerSlots-slot < objects.Length )
			slot = 0;

		// The state array is rebuilt, all IDLE, only when its size no longer matches; objects
		// without an Airborne keep whatever state they had.
		if( objectState.Length != objects.Length ) {
			objectState = new WaveObjectState[ objects.Length ];
			
			for( i=0; i<objects.Length; i++ )
				objectState[ i ] = Wave.WaveObjectState.IDLE;
		}

		aliveObjects = 0;
		activeObjects = 0;

		for( i=0; i<objects.Length; i++ ) {
			Airborne airborne = objects[ i ] as Airborne;

			if( ! airborne && objects[ i ] != null )
				airborne = objects[ i ].gameObject.GetComponentInChildren( typeof( Airborne ) ) as Airborne;
			
			if( airborne ) {
				airborne.wave			= this;
				airborne.waveIndex		= i;

				airborne.curveSpeed		= curveSpeed;
				airborne.srcLocomotion	= srcLocomotion;
				airborne.targetLocomotion= targetLocomotion;
				airborne.sampleCount	= sampleCount;

				airborne.srcSinAmplitude= Mathf.Lerp( srcSinAmplitude1, srcSinAmplitude2, offsetVal );
				airborne.srcSinFrequency= Mathf.Lerp( srcSinFrequency1, srcSinFrequency2, offsetVal );
				airborne.srcSinPhase	= Mathf.Lerp( srcSinPhase1, srcSinPhase2, offsetVal );
				
				// An explicit offset entry wins over interpolation; entries past the first are
				// relative to entry 0, so object 2 gets offset[0] + offset[2].
				if( offset.Length > i ) {
					airborne.srcOffset = offset[ i ];

					if( i > 0 )
						airborne.srcOffset += offset[ 0 ];
				}
				else
					airborne.srcOffset	= Vector3.Lerp( srcOffset1, srcOffset2, offsetVal );

				airborne.srcOffset		+= spawnOffset;

				airborne.delay			= Mathf.Lerp( srcDelay1, srcDelay2, offsetVal );
				airborne.srcCurveFactor	= Mathf.Lerp( srcCurveFactor1, srcCurveFactor2, offsetVal );

				airborne.targetSinAmplitude	= Mathf.Lerp( targetSinAmplitude1, targetSinAmplitude2, offsetVal );
				airborne.targetSinFrequency	= Mathf.Lerp( targetSinFrequency1, targetSinFrequency2, offsetVal );
				airborne.targetSinPhase	= Mathf.Lerp( targetSinPhase1, targetSinPhase2, offsetVal );
				
				// Target offsets fall back first to the explicit source offsets and then to the
				// source interpolation, so the formation keeps its shape when no target data is
				// given.
				if( targetOffset.Length > i ) {
					airborne.targetOffset = targetOffset[ i ];
					
					if( i > 0 )
						airborne.targetOffset += targetOffset[ 0 ];
				}
				else
				if( offset.Length > i ) {
					airborne.targetOffset = offset[ i ];
					
					if( i > 0 )
						airborne.targetOffset += offset[ 0 ];
				}
				else
				
					airborne.targetOffset	= Vector3.Lerp( srcOffset1, srcOffset2, offsetVal );
				
				airborne.targetOffset	+= spawnOffset;

				airborne.targetDeltaMult= targetDeltaMult;

				airborne.SetSlot( slot++ );
				
				airborne.backwards		= backwards;
				
				airborne.comboFormation	= comboFormation;

				// Only objects that resolved to an Airborne count toward the alive and active
				// totals.
				objectState[ i ]	= WaveObjectState.ALIVE;
				aliveObjects++;
				activeObjects++;
			}

			offsetVal			+= delta;
		}
	}
	
	/// <summary>
	/// Copies source set 1 into source set 2, then fills both target sets from it. Because
	/// srcSinAmplitude2 was just copied, every sine and offset value ends up equal to set 1. Curve
	/// factors are left unchanged.
	/// </summary>
	[ ContextMenu ("Replicate values") ] public virtual void ReplicateValues() {
		srcSinAmplitude2		= srcSinAmplitude1;
		srcSinFrequency2		= srcSinFrequency1;
		srcSinPhase2			= srcSinPhase1;
		srcOffset2				= srcOffset1;
		srcDelay2				= srcDelay1;

		targetSinAmplitude1		= srcSinAmplitude2;
		targetSinFrequency1		= srcSinFrequency1;
		targetSinPhase1			= srcSinPhase1;
		targetOffset1			= srcOffset1;

		targetSinAmplitude2		= srcSinAmplitude2;
		targetSinFrequency2		= srcSinFrequency1;
		targetSinPhase2			= srcSinPhase1;
		targetOffset2			= srcOffset1;
	}

	/// <summary>
	/// Places objects 1 onward in world space around object 0, using the same i / objects.Length
	/// interpolation as InitializeObjs; object 0 itself does not move.
	/// </summary>
	[ ContextMenu ("Apply offset to objects") ] public virtual void ApplyOffsetToObjs() {
		if( objects.Length <= 0 || objects[ 0 ] == null )
			return;
		
		float	delta	= 1.0f / objects.Length;
		float	offset	= delta;
		
		for( int i=1; i<objects.Length; i++ ) {
			Vector3	dir = Vector3.Lerp( srcOffset1, srcOffset2, offset );

			if( objects[ i ] )
				objects[ i ].transform.position = objects[ 0 ].transform.position + dir;

			offset	+= delta;
		}
	}

	[ ContextMenu ("Apply srcOffset to objects") ] public virtual void ApplySrcOffsetToObjs() {
		if( objects.Length <= 0 || objects[ 0 ] == null )
			return;
		
		float	delta	= 1.0f / objects.Length;
		float	offset	= delta;
		
		for( int i=1; i<objects.Length; i++ ) {
			if( objects[ i ] )
				objects[ i ].transform.position = objects[ 0 ].transform.position + this.offset[ i ];

			offset	+= delta;
		}
	}

	[ ContextMenu ("Apply finalOffset to objects") ] public virtual void ApplyTargetOffsetToObjs() {
		if( objects.Length <= 0 || objects[ 0 ] == null )
			return;
		
		float	delta	= 1.0f / objects.Length;
		float	offset	= delta;
		
		for( int i=1; i<objects.Length; i++ ) {
			if( objects[ i ] )
				objects[ i ].transform.position = objects[ 0 ].transform.position + targetOffset[ i ];

			offset	+= delta;
		}
	}

	/// <summary>
	/// Offsets are taken in object 0's local space through InverseTransformPoint, so its rotation
	/// and scale shape the stored values. With no objects, or no first object, the array becomes
	/// null.
	/// </summary>
	[ ContextMenu ("Compute offset from objects") ] public virtual void ComputeOffsetFromObjs() {
		if( objects.Length <= 0 || objects[ 0 ] == null )
			offset = null;
		else {
			offset = new Vector3[ objects.Length ];
			offset[ 0 ] = Vector3.zero;
			
			for( int i=1; i<objects.Length; i++ ) {
				if( objects[ i ] )
					offset[ i ] = objects[ 0 ].transform.InverseTransformPoint( objects[ i ].transform.position );
				else
					offset[ i ] = Vector3.zero;
			}
		}
	}
	
	[ ContextMenu ("Compute TARGET offset from objects") ] public virtual void ComputeTargetOffsetFromObjs() {
		if( objects.Length <= 0 || objects[ 0 ] == null )
			targetOffset = null;
		else {
			targetOffset = new Vector3[ objects.Length ];
			targetOffset[ 0 ] = Vector3.zero;
			
			for( int i=1; i<objects.Length; i++ ) {
				if( objects[ i ] )
					targetOffset[ i ] = objects[ 0 ].transform.InverseTransformPoint( objects[ i ].transform.position );
				else
					targetOffset[ i ] = Vector3.zero;
			}
		}
	}
	
	public override VikingSpawnPoint.VikingType	GetItemType( int i ) {
		return vikingType;
	}
}
