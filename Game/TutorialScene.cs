using UnityEngine;
using System.Collections;

[System.Serializable]
public class TutorialScene : SceneDefs
{
	public GameObject handPrefab;
	protected Profile.Tutorial currentTutorial = Profile.Tutorial.POST_TUTORIAL;
	protected GameObject handGO = null; 
	public int maxVikingRequestCount = 15;

	public virtual Hand SpawnHand() {
		return SpawnHand(false);
	}

	public virtual Hand SpawnHand( bool left ) {
		Hand hand = null;
		// Only one hand exists at a time; a second call while a hand is alive returns null rather
		// than the existing Hand.
		if ( handGO == null ) {
			handGO = (GameObject)Instantiate( handPrefab );
			if ( handGO == null ) {
				return null;
			}
			
			// Determine whether to mirror the hand
			if ( left ) {
				// The mirror sign is taken from the profile's handedness: a left hand is +1 for
				// right-handers and -1 otherwise, and the default hand is the opposite.
				float mirror = SaveData.instance.CurrentProfile().IsRightHanded() ? 1.0f : -1.0f;
				Vector3 scale = handGO.transform.localScale;
				scale.x = mirror;
				handGO.transform.localScale = scale;
			}
			else {
				float mirror = SaveData.instance.CurrentProfile().IsRightHanded() ? -1.0f : 1.0f;
				Vector3 scale = handGO.transform.localScale;
				scale.x = mirror;
				handGO.transform.localScale = scale;
			}
			
			hand = (Hand)handGO.GetComponentInChildren(typeof(Hand));

			// find spot to move hand to
			Ray ray = new Ray();
			Plane plane = new Plane();
			float ent = 10000;
			Vector2 screenPos= new Vector2(Screen.width*0.5f, Screen.height*0.5f);
			ray = InputMgr.instance.currentCam.ScreenPointToRay(screenPos);
			// Plane z=0 facing -z; casting through the screen centre puts the hand where the
			// camera centre meets the play plane.
			plane = new Plane(new Vector3(0,0,-1), new Vector3(0,0,0));
			if (plane.Raycast( ray, out ent )) {
				handGO.transform.position = ray.GetPoint(ent);
			}
			else {
				// if failed, find placement under vSlingshotCenter position
				handGO.transform.position = SlingShot.instance.vSlingshotCenter.transform.position;
				// Fallback places the hand 2 units below the slingshot centre.
				float x = handGO.transform.position.y-2;
				Vector3 pos = handGO.transform.position;
				pos.y = x;
				handGO.transform.position = pos;
			}
		}
		
		return hand;
	}

	public virtual void HideHand() {
		StartCoroutine( HideHand( 2.5f ) );
	}

	public virtual IEnumerator HideHand( float time ) {
		if ( ! handGO )
			yield break;
		
		Vector2 screenPos = InputMgr.instance.currentCam.WorldToScreenPoint(handGO.transform.position);
		// Moving to the top screen edge, then 10 units lower in world y below, sets the end point
		// of the exit tween.
		screenPos.y = Screen.height; // go vertically off screen
		
		Ray ray = new Ray();
		Plane plane = new Plane();
		float ent = 10000;
		ray = InputMgr.instance.currentCam.ScreenPointToRay(screenPos);
		plane = new Plane(new Vector3(0,0,-1), new Vector3(0,0,0));
		if (plane.Raycast( ray, out ent )) {
			Vector3 target = ray.GetPoint(ent);
			target.y = target.y-10;
			iTween.MoveTo(handGO, new Hashtable() {
				{"x",target.x},{"y",target.y},{"z",target.z},
				{"easeType","easeInOutQuad"},{"time",time} });
			// The object is destroyed only after the tween time has elapsed, so the move can
			// finish first.
			yield return new WaitForSeconds(time);
			DestroyHand();
		}
		else {
			DestroyHand();
		}
	}
	
	public virtual void DestroyHand() {
		if ( handGO ) {
			Destroy( handGO );
			handGO = null;
		}
	}

	// Spawn a gunner standing at right side of Fortress, peeking over wall at an angle
	public virtual Gunner InitGunner() {
		// ROCK_TYPE_COUNT serves as the "no specific rock" value; only that value makes
		// InitializeGunner get true for its second argument.
		return InitGunner( Rock.RockType.ROCK_TYPE_COUNT );	// virtual, custom override in subclass
	}
	public virtual Gunner InitGunner(Rock.RockType rockType ) {
		Gunner gunner = null;
		Rock.RockType saveRock = SlingShot.instance.GetRockType();
		// The gunner is initialised with the requested rock type, and the slingshot's previous
		// type is put back straight afterwards.
		SlingShot.instance.SetRockType(rockType);
		gunner = Fortress.instance.InitializeGunner(0, (rockType == Rock.RockType.ROCK_TYPE_COUNT));	// start Intro, and Snipe indicator
		SlingShot.instance.SetRockType(saveRock);
																			// restore regular rock use
		return gunner;
	}

	public override bool VikingRequestEnabled() {
		// Requests are allowed only while the budget is above zero; it starts at 15 and
		// NewVikingRequested counts it down without going below 0.
		return maxVikingRequestCount>0;
	}

	public override void NewVikingRequested() {
		if (maxVikingRequestCount>0)
			maxVikingRequestCount--;
	}

	// these should be used for setting things like statsChallenges to 0 in starting profile, and then
	//	restoring them at the end, because of the special control stats (non-tutorial) aren't
	//	distorted
	public int[] statsBak = null;
	public int[] improvementBak = null;
	// these use the profile, not the savedata, so runtime stats are never saved
	public virtual void BackupStats() {
		// Snapshots every stat so CheckStat can report tutorial gains as deltas and RestoreStats
		// can put the profile back; calling it again overwrites the earlier snapshot.
		statsBak = new int[SaveData.instance.CurrentProfile().GetStatCount()];
		for (int i=0; i<SaveData.instance.CurrentProfile().GetStatCount(); i++)
			statsBak[i] = SaveData.instance.CurrentProfile().GetStat(i);
		// Stat achievements stay off for as long as a snapshot exists, so stats gained during the
		// tutorial cannot unlock achievements; RestoreStats turns them back on.
		SaveData.instance.statAchievementsEnabled = false;
	}
	
	public virtual void RestoreStats() {
		// A null snapshot means there is nothing to restore, so calling this twice, or without a
		// backup, leaves the profile and the achievement flag alone.
		if (statsBak!=null) {
			for (int i=0; i<statsBak.Length; i++)
				SaveData.instance.CurrentProfile().SetStat(i, statsBak[i]);
			statsBak = null;
			SaveData.instance.statAchievementsEnabled = true;
		}
	}

	// shorthand way to determine if we've gotten a certain stat during the tut process
	public virtual int CheckStat( Profile.Stat statID ) {
		if (statsBak!=null) {
			// Reports the gain since BackupStats, e.g. current 7 minus backed-up 4 gives 3;
			// returns 0 when no backup exists.
			return SaveData.instance.CurrentProfile().GetStat((int)statID) - statsBak[(int)statID];
		}
		else 
			return 0;
	}

	// these use the profile, not the savedata, so runtime stats are never saved
	public virtual void BackupImprovement() {
		// The backup is sized from the improvement array at backup time, and RestoreImprovement
		// writes back by the same indices.
		improvementBak = new int[SaveData.instance.CurrentProfile().improvement.Length];
		for (int i=0; i<SaveData.instance.CurrentProfile().improvement.Length; i++)
			improvementBak[i] = SaveData.instance.CurrentProfile().improvement[i].Get();
	}
	
	public virtual void RestoreImprovement() {
		if (improvementBak!=null) {
			for (int i=0; i<improvementBak.Length; i++)
				SaveData.instance.CurrentProfile().improvement[i].Set(improvementBak[i]);
			improvementBak = null;
		}
	}

	// if animate is false, the Princess will be static and not play the talk animation
	public virtual IEnumerator Talk( Animation anim, string text, bool punch, Color color, bool animate ) {
		if (animate)
			anim.CrossFade("Talk", 0.1f);
		GlobalObj.instance.ShowInGameMsg( text, punch, color );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
	}

	// update override if you want the princess talk sound
	public virtual IEnumerator PrincessTalk( string text, bool punch, bool animate = true ) {
		if (animate)
			Fortress.instance.PrincessTalk();
		
		StartSpeech( SoundType.PRINCESS_SPEECH );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.princessColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		// Once the assault has moved past INTRO, the idle animation is not restored, so the
		// princess's later animations are not overridden.
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
		if (animate)
			Fortress.instance.PrincessIdle();
	}

	// update override if you want the princess scream sound
	public virtual IEnumerator PrincessScream( string text, bool punch, bool animate ) {
		if (animate)
			Fortress.instance.PrincessTalk();

		StartSpeech( SoundType.PRINCESS_SCREAM );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.princessColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
	}

	public virtual IEnumerator VikingTaunt( string text, bool punch ) {
		StartSpeech( SoundType.VIKING_TAUNT );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.warriorColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
	}

	public virtual IEnumerator VikingFurious( string text, bool punch ) {
		StartSpeech( SoundType.FURIOUS );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.warriorColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
	}

	public virtual IEnumerator VikingTalk( string text, bool punch ) {
		StartSpeech( SoundType.VIKING_SPEECH );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.warriorColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
	}

	public virtual IEnumerator VikingTalk( string text, bool punch, Color colorOverride ) {
		StartSpeech( SoundType.VIKING_SPEECH );

		GlobalObj.instance.ShowInGameMsg( text, punch, colorOverride );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
	}

	public virtual IEnumerator ArcherTalk( string text, bool punch ) {
		StartSpeech( SoundType.SOLDIER_SPEECH_01 );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.archerColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
	}

	public virtual IEnumerator GunnerTalk( string text, bool punch ) {
		StartSpeech( SoundType.SOLDIER_SPEECH_02 );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.gunnerColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
	}

	public virtual IEnumerator RunnerTalk( string text, bool punch ) {
		StartSpeech( SoundType.SOLDIER_SPEECH_01 );

		GlobalObj.instance.ShowInGameMsg( text, punch, ConstData.instance.runnerColor );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
	}

	public virtual IEnumerator SoldierTalk( string text, bool punch, Color colorOverride, SoundType speechType ) {
		StartSpeech( speechType );

		GlobalObj.instance.ShowInGameMsg( text, punch, colorOverride );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
	}

	public virtual IEnumerator SoldierTalk( Soldier soldier, string text, bool punch, bool animate ) {
		if (animate)
			soldier.StartTalk();

		StartSpeech( soldier.GetSpeechType() );

		GlobalObj.instance.ShowInGameMsg( text, punch, soldier.GetTalkColor() );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
		
		if (soldier) {
			if (animate)
				soldier.EndTalk();
		}
	}

	public virtual IEnumerator SoldierTalk( Soldier soldier, string text, bool punch, bool animate, Color color ) {
		if (animate)
			soldier.StartTalk();

		StartSpeech( soldier.GetSpeechType() );

		GlobalObj.instance.ShowInGameMsg( text, punch, color );	
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
		
		if (assaultState != AssaultState.INTRO)		// if we've started the viking spawn tutorial, don't stop the idle, otherwise, do
			yield break;
		
		if (soldier) {
			if (animate)
				soldier.EndTalk();
		}
	}

	public virtual IEnumerator GunnerSayAndShutUp( string text ) {
		StartSpeech( SoundType.SOLDIER_SPEECH_02 );

		GlobalObj.instance.ShowInGameMsg( text, true, ConstData.instance.gunnerColor );
		// Uses a plain wait, not WaitForSecondsOrTouch, so a touch cannot cut the notice short
		// before the speech is stopped and the message hidden.
		yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
	}

	public virtual void ForceStandardRocks( bool b ) {
		StartCoroutine(ForceStandardRocks( b, 0.0f ));	// no delay
	}

	public virtual IEnumerator ForceStandardRocks( bool b, float textDelay ) {
		if (b) {
			// Limits the rock list to standard rocks only; the gunner announces the change only
			// when the profile has at least one projectile.
			SetRockDataList( new RockData[] { new RockData(Rock.RockType.STANDARD_ROCK, 0) }, ListChangeMode.NO_CHANGE);
			if (SaveData.instance.CurrentProfile().GetProjectileCount()>=1) {
				// The optional delay lets other on-screen text finish before the gunner's notice
				// appears.
				yield return new WaitForSeconds(textDelay);
				StartCoroutine( GunnerSayAndShutUp( LocMgr.GetText("#SPECIAL_PROJECTILE_DISABLED") ) );
			}
		}
		else {
			// Turning the force off rebuilds the default rock list.
			DefRockSetup();													
			if (SaveData.instance.CurrentProfile().GetProjectileCount()>=1) {
				yield return new WaitForSeconds(textDelay);
				StartCoroutine( GunnerSayAndShutUp( LocMgr.GetText("#SPECIAL_PROJECTILE_ENABLED") ) );
			}
		}
	}

	// override this and call it if you want to ensure the tutorial is no longer in affect
	public virtual void RestoreProfile() {
		// Both restores are no-ops when their backup is null, so this is safe to call repeatedly,
		// for example from OnSave and again when the tutorial ends.
		RestoreStats();
		RestoreImprovement();
	}


	// anytime a save occurs, the tutorial can no longer hack forward stats. Put your mopup code here
	public override void OnSave() {
		// Saving restores the backed-up stats and upgrades first, so values earned in the tutorial
		// are never written into the saved profile.
		RestoreProfile();
	}
}
