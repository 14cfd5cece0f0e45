/*
 * Scene controller plus a set of serializable stage actions. On Start it runs the base setup,
 * optionally switches input to cinematic mode, then calls Run, which for level index 0 goes
 * through RunLevel0 to the overridable Intro hook. The nested action types carry inspector-set
 * data. When Activate is called they push that data onto the shared VikingSpawnPoint or
 * WaveSpawner singletons; StageAction's own Activate does nothing.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class TestScene : SceneDefs
{
    /// <summary>
    /// When true, Start puts InputMgr into cinematic mode before Run is called.
    /// </summary>
    public bool kinematic;

    public override void Start()
    {
        base.Start();
        
        if (kinematic)
            InputMgr.instance.SetCinematicMode();
        
        // Run comes after base.Start and the input mode change, so level scripts start with both
        // already in place.
        Run();
    }

    /// <summary>
    /// Empty hook that subclasses override to script the level 0 opening, reached through Run and
    /// RunLevel0.
    /// </summary>
    public virtual void Intro()
    {
    }

    [Serializable]
    public class ActionSpawner
    {
        /// <summary>
        /// Pairs a time value with the action it targets; nothing in this file reads or triggers
        /// them.
        /// </summary>
        public float targetPlayTome;
        public StageAction targetStageAction;
    }

    [Serializable]
    public class StageAction
    {
        public ActionSpawner instigator;

        /// <summary>
        /// The base action does nothing; subclasses override Activate to apply their fields.
        /// </summary>
        public virtual void Activate()
        {
        }
    }

    [Serializable]
    public class RewardedSpawnAction : StageAction
    {
        /// <summary>
        /// Pick object handed to the spawn point for a spawn; defaults to PICK_OBJ_NONE.
        /// </summary>
        public PickObjMgr.PickObjectPropType pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
    }

    /// <summary>
    /// This and the Spawn...VikingAction classes below differ only in the default of their own
    /// vikingType field and keep the inherited Activate.
    /// </summary>
    [Serializable]
    public class SpawnRegularVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
    }

    [Serializable]
    public class SpawnFastVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.FAST_WARRIOR;
    }

    [Serializable]
    public class SpawnStrongVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.STRONG_WARRIOR;
    }

    [Serializable]
    public class SpawnRangeVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.RANGE_WARRIOR;
    }

    [Serializable]
    public class SpawnBombStrongVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR;
    }

    [Serializable]
    public class SpawnBombRegularVikingAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR;
    }

    [Serializable]
    public class SpawnVehicleAction : RewardedSpawnAction
    {
        public VikingSpawnPoint.VehicleType vikingType = VikingSpawnPoint.VehicleType.CATAPULT;

        /// <summary>
        /// Puts the action's pickObj on the spawn point for exactly one SpawnPrefab call, then
        /// restores the previous value so later spawns keep the pick object set before. The vehicle
        /// type's integer value is the prefab index passed to SpawnPrefab.
        /// </summary>
        public override void Activate()
        {
            var prevPick = VikingSpawnPoint.instance.pickObj;
            VikingSpawnPoint.instance.pickObj = pickObj;
            VikingSpawnPoint.instance.SpawnPrefab((int)vikingType);
            VikingSpawnPoint.instance.pickObj = prevPick;
        }
    }

    [Serializable]
    public class SetupVikingSpawnPoint : StageAction
    {
        public int camouflageEnabled;
        /// <summary>
        /// (int)1.0f is 1, so both armor bounds default to 1.
        /// </summary>
        public int minArmor = (int)1.0f;
        public int maxArmor = (int)1.0f;

        public override void Activate()
        {
            // Overwrites these three spawn point settings, replacing whatever an earlier action
            // set.
            VikingSpawnPoint.instance.camouflageEnabled = camouflageEnabled;
            VikingSpawnPoint.instance.vikingMinArmor = minArmor;
            VikingSpawnPoint.instance.vikingMaxArmor = maxArmor;
        }
    }

    [Serializable]
    public class SetupSpawnerAction : StageAction
    {
        /// <summary>
        /// Defaults are: spawning disabled, spawn time range 0 to 1, and maxSpawnCount -1.
        /// </summary>
        public bool spawnDisabled = true;
        public float fSpawnMinTime;
        public float fSpawnMaxTime = 1.0f;
        public int maxSpawnCount = -1;

        /// <summary>
        /// Copies the four settings onto the given prefab entry; the subclasses choose which entry.
        /// </summary>
        public virtual void SetupPrefabData(VikingSpawnPoint.PrefabData prefabData)
        {
            prefabData.spawnDisabled = spawnDisabled;
            prefabData.fSpawnMinTime = fSpawnMinTime;
            prefabData.fSpawnMaxTime = fSpawnMaxTime;
            prefabData.maxSpawnCount = maxSpawnCount;
        }
    }


    [Serializable]
    public class SetupVikingSpawnerAction : SetupSpawnerAction
    {
        public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;

        public override void Activate()
        {
            // The viking type's integer value is the index into prefabData, so it must lie inside
            // that array's bounds.
            SetupPrefabData(VikingSpawnPoint.instance.prefabData[(int)vikingType]);
        }
    }

    [Serializable]
    public class SetupVehicleSpawnerAction : SetupSpawnerAction
    {
        public VikingSpawnPoint.VehicleType vehicleType = VikingSpawnPoint.VehicleType.CATAPULT;

        public override void Activate()
        {
            // Vehicle types index the same prefabData array as viking types, using the vehicle
            // enum's integer value.
            SetupPrefabData(VikingSpawnPoint.instance.prefabData[(int)vehicleType]);
        }
    }

    [Serializable]
    public class SetupWaveSpawnerAction : StageAction
    {
        public int waveIndex;

        public override void Activate()
        {
            WaveSpawner.instance.DefSpawn(waveIndex);
        }
    }

    public virtual void Run()
    {
        // Only level index 0 has a script here; for any other index Run does nothing unless a
        // subclass overrides it.
        int level = GlobalObj.instance.currentLevelIndex;
        
        if (level == 0)
        {
            RunLevel0();
        }
    }
    public virtual void RunLevel0()
    {
        Intro();
    }
}
