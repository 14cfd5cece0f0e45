/*
 * Defines per-trophy settings (TrophyData), a per-character property table (CharTrophyData) and
 * TrophyCB callbacks that decide whether a trophy is awarded. Each check looks up the trophy's
 * TrophyData in GlobalObj.instance.trophyData, indexed by the trophy enum's integer value. A spawn
 * award first passes the validity checks: a chance roll, a viking type match and a property match.
 * It then changes the character, sets its pick object and calls GlobalObj.instance.DisableTrophy.
 * Subclasses override CheckAvailable to tie a trophy to scene, weather or clock conditions.
 */
using System;
using Object = UnityEngine.Object;

[Serializable]
public class TrophyData
{
    /// <summary>
    /// A chance of 100 gives about a one-in-100 roll in TrophyCB.CheckChance; spawnOnDeath and
    /// enabled start true.
    /// </summary>
    public TrophyData() {
        chance = 100;
        endlessMinAssault = -1;
        spawnOnDeath = true;
        enabled = true;
    }

    public string name;
    public TrophyType type;
    /// <summary>
    /// The character's viking type must appear here, so an empty array rejects every character.
    /// </summary>
    public VikingSpawnPoint.VikingType[] vikingType;
    /// <summary>
    /// Works as one-in-N odds: CheckChance passes when a roll in [0,1000] is at most 1000/chance. A
    /// value of zero divides to infinity, so every roll passes.
    /// </summary>
    public float chance;
    public SceneCategory[] sceneCategory;
    public string[] sceneOverride;
    public int endlessMinAssault;
    /// <summary>
    /// An any-of list: a character qualifies if at least one listed property is nonzero in its
    /// CharTrophyData, and an empty list accepts everyone.
    /// </summary>
    public CharTrophyData.CharTrophyProp[] charTrophyData;
    public bool spawnOnDeath;
    public bool enabled;
}

[Serializable]
public class CharTrophyData
{
    public CharTrophyData() {
        // There is one slot for each enum value before COUNT; COUNT only sizes the array and is
        // not a valid property index.
        prop = new int[(int)CharTrophyProp.COUNT];
        Clear();
    }

    [Serializable]
    public enum CharTrophyProp
    {
        HAS_RAM,
        STUNTMAN,
        CAMOUFLAGE,
        SKATE,
        GLIDER,
        KAMIKAZEE,

        COUNT
    }

    public virtual void SetProp(CharTrophyProp _prop, int val) {
        prop[(int)_prop] = val;
    }

    public virtual int GetProp(CharTrophyProp _prop) {
        return prop[(int)_prop];
    }

    /// <summary>
    /// Sets every property to zero, which CheckCategories reads as the character lacking it.
    /// </summary>
    public virtual void Clear() {
        for(int i=0;i<prop.Length;i++)
            prop[i] = 0;
    }

    private int[] prop;
}

[Serializable]
public class TrophyCB
{
    public Profile.Trophy trophy;
    private bool wake;

    /// <summary>
    /// Starts trophy at TROPHY_COUNT; derived constructors run after this one and assign their own
    /// trophy.
    /// </summary>
    public TrophyCB() {
        if(wake) return;
        trophy = Profile.Trophy.TROPHY_COUNT;
        wake = true;
    }

    public TrophyCB(Profile.Trophy _trophy) {
        if(wake) {
        }
        else {
            trophy = Profile.Trophy.TROPHY_COUNT;
            wake = true;
        }
        trophy = _trophy;
    }

    /// <summary>
    /// By default a trophy is available under any condition; the scene, weather and clock
    /// subclasses override this.
    /// </summary>
    public virtual bool CheckAvailable() {
        return true;
    }

    public static bool CheckValidChar(TrophyData data, Character character) {
        for(int i=0; i<data.vikingType.Length; i++)
            if(data.vikingType[i] == character.GetVikingType())
                return true;
        return false;
    }

    public static bool CheckChance(TrophyData data) {
        // Example: chance 100 gives 1000/100 = 10, so about 1% of rolls pass. With
        // trophyChanceOverride the divisor is 10, giving 100 and about 10%.
        float _chance = 1000.0f / (GlobalObj.instance.trophyChanceOverride ? 10 : data.chance);
        return UnityEngine.Random.Range(0.0f, 1000.0f) <= _chance;
    }

    public static bool CheckCategories(TrophyData data, Character character) {
        if(data.charTrophyData.Length > 0) {
            for(int i=0; i<data.charTrophyData.Length; i++)
                if(character.charTrophyData.GetProp(data.charTrophyData[i]) != 0) return true;
            return false;
        }

        return true;
    }

    public virtual bool CheckValid(Character character) {
        // Only a character with no pick object can qualify; spawn awards set pickObj, which blocks
        // later awards for that character.
        bool valid = character.pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
        if(valid) {
            valid = CheckValid(trophy, character);
        }

        return valid;
    }

    public static bool CheckValid(Profile.Trophy trophy, Character character) {
        TrophyData tdat = GlobalObj.instance.trophyData[(int)trophy];

        // The random roll runs first on every call; the type and property checks run only when it
        // passes.
        bool valid = CheckChance(tdat);
        if(valid)
            valid = CheckValidChar(tdat, character);
        if(valid)
            valid = CheckCategories(tdat, character);

        return valid;
    }

    public virtual bool OnSpawn(Character character) {
        return false;
    }

    public virtual bool OnBox(Box box) {
        return false;
    }

    /// <summary>
    /// By default a trophy is awarded on death when CheckValid passes; spawn-time trophies below
    /// override this to return false.
    /// </summary>
    public virtual bool OnDeath(Character character) {
        return CheckValid(character);
    }
}

//////// START TROPHY CLASSES

[Serializable]
public class TrophyFastHelmet: TrophyCB
{
    public TrophyFastHelmet() {
        trophy = Profile.Trophy.TROPHY_FAST_HELMET;
    }

    /// <summary>
    /// Only Viking characters qualify, and the trophy sets an absolute move speed of 10 rather than
    /// scaling the current one. Other characters return false and leave the trophy enabled.
    /// </summary>
    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget))
        {
            Viking vik = charTarget as Viking;
            if(vik)
            {
                vik.MovSpeed = 10.0f;
                vik.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_FAST_HELMET_TROPHY;
                GlobalObj.instance.DisableTrophy(trophy);
                return true;
            }
        }
        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}

[Serializable]
public class TrophyAviatorHelmet: TrophyCB
{
    public TrophyAviatorHelmet() {
        trophy = Profile.Trophy.TROPHY_AVIATOR_HELMET;
    }

    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget))
        {
            Airborne airb = charTarget as Airborne;
            if(airb)
            {
                // Scales the existing curve speed by 1.5, unlike the helmet speeds, which
                // overwrite MovSpeed.
                airb.curveSpeed *= 1.5f;
                airb.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_AVIATOR_HELMET_TROPHY;
                GlobalObj.instance.DisableTrophy(trophy);
                return true;
            }
        }
        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}


[Serializable]
public class TrophyBull: TrophyCB
{
    public TrophyBull() {
        trophy = Profile.Trophy.TROPHY_BULL_HELMET;
    }

    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget)) {
            charTarget.arrowProof = true;
            charTarget.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_BULL_HELMET_TROPHY;
            GlobalObj.instance.DisableTrophy(trophy);
            return true;
        }

        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}

[Serializable]
public class TrophyGiant: TrophyCB
{
    public TrophyGiant() {
        trophy = Profile.Trophy.TROPHY_GIANT_HELMET;
    }

    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget)) {
            // Enlarges the character by 25% and doubles its armor; Thor below uses a 33% scale
            // plus arrow immunity.
            charTarget.trans.localScale *= 1.25f;
            charTarget.armor *= 2f;
            charTarget.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_GIANT_HAMMER_TROPHY;
            GlobalObj.instance.DisableTrophy(trophy);
            return true;
        }

        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}

[Serializable]
public class TrophyThor: TrophyCB
{
    public TrophyThor() {
        trophy = Profile.Trophy.TROPHY_THOR_HAMMER;
    }

    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget)) {
            charTarget.trans.localScale *= 1.33f;
            charTarget.arrowProof = true;
            charTarget.armor *= 2;
            charTarget.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_THOR_HAMMER_TROPHY;
            GlobalObj.instance.DisableTrophy(trophy);
            return true;
        }

        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}

[Serializable]
public class TrophySnail: TrophyCB
{
    public TrophySnail() {
        trophy = Profile.Trophy.TROPHY_SNAIL_HELMET;
    }

    public override bool OnSpawn(Character charTarget) {
        if(CheckValid(charTarget)) {
            Viking vik = charTarget as Viking;
            if(vik)
            {
                // A non-Viking still returns true after a passed check, but gets no speed change,
                // pick object or DisableTrophy call.
                vik.MovSpeed = 1.5f;
                vik.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_SNAIL_HELMET_TROPHY;
                GlobalObj.instance.DisableTrophy(trophy);
            }
            return true;
        }

        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }

}

[Serializable]
public class TrophyChicken : TrophyCB
{
    public TrophyChicken() {
        trophy = Profile.Trophy.TROPHY_CHICKEN_HELMET;
    }

    public override bool OnSpawn(Character charTarget) {
        // The door HP test runs first, so the chance roll only happens while the fortress door is
        // below 10 HP.
        if(Fortress.instance.GetDoorHP() < 10 && CheckValid(charTarget)) {
            charTarget.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_CHICKEN_TROPHY;
            GlobalObj.instance.DisableTrophy(trophy);
            return true;
        }

        return false;
    }

    public override bool OnDeath(Character character) {
        return false;
    }
}

[Serializable]
public class TrophyFloat : TrophyCB
{
    public TrophyFloat() {
        trophy = Profile.Trophy.TROPHY_FLOAT;
    }

    public override bool CheckAvailable() {
        // Available only in scenes whose SceneDefs has a waterLevel set.
        return SceneDefs.instance.waterLevel != null;
    }
}

[Serializable]
public class TrophyDisco : TrophyCB
{
    public TrophyDisco() {
        trophy = Profile.Trophy.TROPHY_DISCO;
    }

    public override bool CheckAvailable() {
        // Reads the local system clock, so availability follows the device's own date.
        return System.DateTime.Now.DayOfWeek==System.DayOfWeek.Saturday;
    }
}

[Serializable]
public class TrophyStorm : TrophyCB
{
    public TrophyStorm(Profile.Trophy _trophy) {
        trophy = _trophy;
    }

    public override bool CheckAvailable() {
        return SceneDefs.instance.IsStormy();
    }
}

[Serializable]
public class TrophyRain : TrophyCB
{
    public TrophyRain(Profile.Trophy _trophy) {
        trophy = _trophy;
    }

    public override bool CheckAvailable() {
        return SceneDefs.instance.IsRainyStage();
    }
}

[Serializable]
public class TrophyWind : TrophyCB
{
    public TrophyWind(Profile.Trophy _trophy) {
        trophy = _trophy;
    }

    public override bool CheckAvailable() {
        // Endless assault makes the trophy available whatever the stage wind.
        return SceneDefs.instance.IsWindyStage() || GlobalObj.instance.IsEndlessAssault();
    }

	public override bool OnDeath(Character character) {
		// base.OnDeath runs first, so the chance roll happens even when the wind is not strong;
		// both conditions must hold.
		return base.OnDeath(character) && SceneDefs.instance.IsStrongWind();
	}

}

[Serializable]
public class TrophyDragonEgg: TrophyCB
{
    public TrophyDragonEgg() {
        trophy = Profile.Trophy.TROPHY_DRAGON;
    }

    public override bool OnBox(Box box) {
        // Only the chance roll applies to boxes, with no viking type or property checks.
        TrophyData tdat = GlobalObj.instance.trophyData[(int)trophy];
        if(box) {
            if(TrophyCB.CheckChance(tdat)) {
                Box.Reward[] reward = box.reward;
                // Grows the reward array by one and copies the old entries in order; for example,
                // two rewards become three with the egg at index 2.
                box.reward = new Box.Reward[reward.Length+1];
                int i;
                for(i=0; i<reward.Length; i++)
                    box.reward[i] = reward[i];
                box.reward[i] = Box.Reward.DRAGON_EGG_TROPHY;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Awarded only through boxes, never on death.
    /// </summary>
    public override bool OnDeath(Character character) {
        return false;
    }
}
