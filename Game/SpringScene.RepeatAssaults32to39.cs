/*
 * Scripts eight assault coroutines for the spring scene. Each one sets up winds, reward box
 * carriers and groups of units through the static VikingSpawnPoint.instance, sets the progress
 * bar, waits on timers or threat checks, and ends by setting assaultState to FINAL_WAVE. Every
 * method except Assault39Repeat first calls DefRockSetup. A yielded StartCoroutine call holds the
 * method until that coroutine finishes. A StartCoroutine call that is not yielded runs alongside
 * it, and its delay counts from the moment it was started. The element type of each iterator
 * limits what it may yield: WaitForSeconds-typed methods can yield only WaitForSeconds,
 * Coroutine-typed ones only Coroutine, and YieldInstruction-typed ones both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class SpringScene : TutorialScene {
    /// <summary>
    /// Runs two identical 20-second waves, each followed by two silver-coin carriers, and then a
    /// 15-second final wave with camouflage. The progress bar target steps from 0.35 to 0.7 to 1.0
    /// across the three stages.
    /// </summary>
    public IEnumerator<YieldInstruction> Assault32Repeat() {
        this.DefRockSetup();
        // The same value feeds every group's cooldown and the progress bar time, so both use 20
        // seconds for this wave.
        var cooldown = 20.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {                        
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 4, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 10, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 3, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.HELMETED_VIKING, 4, cooldown, 1.5F, false)
            });

        this.SetProgressBarTime(cooldown, 0.35F);
        // The carriers below are sent only after this threat wait has finished.
        yield return this.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(cooldown, 0));
        // These coroutines are yielded one after the other, so the second carrier's random 1.5–2.5
        // s delay starts only when the first carrier's coroutine has finished. With draws of 1.0
        // and 2.0, the second carrier's wait ends at least 3 s after the threat wait.
        yield return this.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(0.5F, 1.5F), new [] { Box.Reward.SILVER_COIN }, this.ComputeBoxCarrierSpeedMult()));
        yield return this.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5F, 2.5F), new [] { Box.Reward.SILVER_COIN }, this.ComputeBoxCarrierSpeedMult()));

        // Pauses for SceneDefs.g_WaitForPickTime plus 2 seconds before the next wave is
        // configured.
        yield return new WaitForSeconds( SceneDefs.g_WaitForPickTime + 2 );

        VikingSpawnPoint.instance.SpawnPrefab(3);
        // This call is not yielded, so the 10-second vehicle delay runs alongside the second
        // wave's setup and threat wait instead of holding them back.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnVehicle(10.0F, VikingSpawnPoint.VehicleType.SHIELD_HARD));
        
        cooldown = 20.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 4, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 10, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 3, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.HELMETED_VIKING, 4, cooldown, 1.5F, false)
            });
        this.SetProgressBarTime(cooldown, 0.7F);
        yield return this.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(cooldown, 0));
        yield return this.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(0.5F, 1.5F), new [] { Box.Reward.SILVER_COIN }, this.ComputeBoxCarrierSpeedMult()));
        yield return this.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5F, 2.5F), new [] { Box.Reward.SILVER_COIN }, this.ComputeBoxCarrierSpeedMult()));

        // before the final wave...
        yield return new WaitForSeconds( SceneDefs.g_WaitForPickTime + 2 );

        // final wave ..
        this.InitCamouflage(1, SpringScene.springCamouflage);
        // The final wave is shorter: a 15-second cooldown and three groups of five, and the bar
        // target reaches 1.0.
        cooldown = 15.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 5, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 5, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 5, cooldown, 1.5F, false)
            });
        this.SetProgressBarTime(cooldown, 1.0F);
        // The state is set last, after the final wave is configured, and no yield follows, so the
        // coroutine ends here.
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// A single wave of 50 light warriors over 75 s. Three gold-coin carriers start at once on
    /// independent timers of 15, 30 and 45 s.
    /// </summary>
    public IEnumerator<WaitForSeconds> Assault33Repeat() {
        this.DefRockSetup(false);

        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(15.0F, new[] { Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(30.0F, new[] { Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult()));
        // The third carrier brings two gold coins and gets 1.25 times the computed speed
        // multiplier; for example, 1.0 becomes 1.25.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(45.0F, new[] { Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult() * 1.25F));
        
        var cooldown = 75.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 50, cooldown, 1.0F, false)
            });

        this.SetProgressBarTime(cooldown, 1.0F);

        // FINAL_WAVE is set only 10 s in, long before the 75-second cooldown ends. The carrier
        // coroutines started above keep running after this coroutine ends.
        yield return new WaitForSeconds(10.0F);
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    public IEnumerator<WaitForSeconds> Assault34Repeat() {
        this.DefRockSetup(false);
        // This uses the int overload of Random.Range, so the delay is a whole number from 20 to 39
        // (the upper bound is exclusive), converted to float.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(20, 40), new[] { Box.Reward.GOLD_COIN}, this.ComputeBoxCarrierSpeedMult()));
        // Index 10 of the current profile's improvement values picks the wind for the second entry
        // below. If the stored value has a fraction, the cast truncates it, and a negative value
        // falls through to SOFT_BREEZE.
        var windUp = (int)SaveData.instance.CurrentProfile().improvement[10];
        var localWindUp = (windUp == 0 ? WindType.FROM_FORTRESS_HURICANE : windUp == 1 ? WindType.FROM_FORTRESS_STRONG : WindType.SOFT_BREEZE);
        // SEQUENCE mode with entries in listed order: a soft wind toward the fortress first, then
        // the profile-dependent wind.
        this.SetWindDataList(new [] {
                new WindData(WindType.TO_FORTRESS_SOFT, 8.0F, 12.0F),
                new WindData(localWindUp, 8.0F, 8.0F)
        }, ListChangeMode.SEQUENCE);

        var cooldown = 75.0F;
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
        // The foot soldiers use three quarters of the cooldown, 0.75 × 75 = 56.25 s, while the
        // other two groups use the full 75 s.
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 24, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MOVING_SHIELD_VIKING, 12, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 6, cooldown*0.75F, 1.0F, false)
            });

        // The bar runs 78 s (75 + 3), three seconds longer than the spawn cooldown.
        this.SetProgressBarTime(cooldown+3, 1.0F);
        yield return  new WaitForSeconds( 10 );
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    public IEnumerator<Coroutine> Assault35Repeat () {
        this.DefRockSetup(false);

        // Seven entries in SEQUENCE order: a hurricane and a soft wind toward the fortress, then
        // soft and strong winds from it, alternating.
        this.SetWindDataList( new [] {
            new WindData(WindType.TO_FORTRESS_HURICANE, 12.0F, 12.0F),
            new WindData(WindType.TO_FORTRESS_SOFT, 8.0F, 12.0F),
            new WindData(WindType.FROM_FORTRESS_SOFT, 8.0F, 12.0F ),
            new WindData(WindType.FROM_FORTRESS_STRONG, 3.0F, 4.0F ),
            new WindData(WindType.FROM_FORTRESS_SOFT, 8.0F, 12.0F ),
            new WindData(WindType.FROM_FORTRESS_STRONG, 3.0F, 4.0F ),
            new WindData(WindType.FROM_FORTRESS_SOFT, 9999.0F, 9999.0F )
        }, ListChangeMode.SEQUENCE);

        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
        var cooldown = 60.0F;
        // This call is not yielded, so any delay inside WaitSetupPrefabsEx does not hold up the
        // progress bar or the threat wait below.
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(
            6, 
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 11, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MOVING_SHIELD_VIKING, 11, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 5, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 2, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 10, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MEDIUM_WARRIOR, 10, cooldown, 1.5F, false)
            }, 0.05F ));
        
        // A 65-second bar (60 + 5) with a 0.9 target, leaving the final step for after the threat
        // wait.
        this.SetProgressBarTime( cooldown + 5, 0.9f );
        yield return  this.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(cooldown, 0));
        // As soon as the threat wait ends, the next wave is spawned and the bar gets 1.5 s to
        // reach 1.0.
        this.SpawnNextWave();
        this.SetProgressBarTime( 1.5F, 1.0F); 
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Sets up one GENERAL_LUCULLUS vehicle group and four unit groups on a 60-second cooldown,
    /// sends two carriers close together late in the wave, and sets FINAL_WAVE only after
    /// DefSpawnAllWaves finishes.
    /// </summary>
    public IEnumerator<Coroutine> Assault36Repeat() {
        this.DefRockSetup();
        this.SetWindType(WindType.SOFT_BREEZE, 2);
        var cooldown = 60.0F;
        // Both carriers start in the same frame from one random draw, so they stay 0.66 s apart. A
        // draw of 47.2 sends the arrow box at 47.2 s and the gold coin at 47.86 s.
        var boxsent = Random.Range(45.0F, 50.0F);
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(boxsent, new [] { Box.Reward.BERSERKER_ARROW }, this.ComputeBoxCarrierSpeedMult()));
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(boxsent+0.66F , new [] { Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult()));
        // Vehicle types, cast to int, go into the same PrefabSetupData as units but are passed to
        // SetupVehiclePrefabsEx.
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx( new [] {
             new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VehicleType.GENERAL_LUCULLUS, 1, cooldown, 1.5F, false)});
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 8, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 12, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 10, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MEDIUM_WARRIOR, 6, cooldown, 1.5F, false)
            });

        // The bar gets 65 s (60 + 5) and goes straight to 1.0.
        this.SetProgressBarTime(cooldown+5, 1.0F);
        yield return this.StartCoroutine(this.DefSpawnAllWaves());
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    public IEnumerator<WaitForSeconds> Assault38Repeat() {
        this.DefRockSetup(false);
        // The object is looked up by name at run time. The non-generic GetComponent combined with
        // "as" leaves siegeMgr null when the object has no SiegeMgr.
        var trench_sm = GameObject.Find("Trench_SiegeMgr");
        var siegeMgr = trench_sm.GetComponent(typeof(SiegeMgr)) as SiegeMgr;
        
        // Uses RANDOM_FROM_LIST mode, where the other wind lists in these assaults use SEQUENCE.
        this.SetWindDataList(new []{
            new WindData(WindType.SOFT_BREEZE, 10.0F, 12.0F),
            new WindData(WindType.FROM_FORTRESS_SOFT, 4.0F, 6.0F)
        }, ListChangeMode.RANDOM_FROM_LIST);
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(18.0F, 22.0F), new[] { Box.Reward.GOLD_COIN}, this.ComputeBoxCarrierSpeedMult()));

        var cooldown = 60.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {                        
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 24, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 10, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 4, cooldown, 1.0F, false)
            });
        this.SetProgressBarTime(cooldown, 1.0F);
        yield return new WaitForSeconds(15.0F);
        // Fifteen seconds in, a small set of light and shield warriors with a 10-second cooldown
        // is passed to SetupPrefabsEx while the first 60-second cooldown is still running.
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 3, 10.0F, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MOVING_SHIELD_VIKING, 3, 10.0F, 1.0F, false)
            });       
        // Waits 55 s (60 − 5), so Retreat is reached about 70 s after the first setup, counting
        // the earlier 15 s wait.
        yield return new WaitForSeconds(cooldown-5);
        // Unity's bool conversion is false for a null reference and for a destroyed component, so
        // Retreat is skipped in either case.
        if ( siegeMgr )
            siegeMgr.Retreat();
        // FINAL WAVE HERE...
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    public IEnumerator<WaitForSeconds> Assault37Repeat() {
        this.DefRockSetup(false);
        // A one-slot array is created before SetupCatapultObstacleTimedDestructionStar is called
        // with index 0, replacing whatever array the field held before.
        this.starManagementData = new StartManagementData[1];
        this.SetupCatapultObstacleTimedDestructionStar("Catapult_Obstacle", 0);

        var windUp = (int)SaveData.instance.CurrentProfile().improvement[10];
        // Same mapping as in Assault34Repeat: 0 gives a hurricane from the fortress, 1 a strong wind,
        // anything else a soft breeze. Every localWindUp entry below follows this one choice.
        var localWindUp = (windUp == 0 ? WindType.FROM_FORTRESS_HURICANE : windUp == 1 ? WindType.FROM_FORTRESS_STRONG : WindType.SOFT_BREEZE);
        this.SetWindDataList(new [] {
            new WindData(WindType.TO_FORTRESS_STRONG, 10.0F, 10.0F),
            new WindData(localWindUp, 25.0F, 25.0F),
            new WindData(WindType.TO_FORTRESS_SOFT, 4.0F, 8.0F),
            new WindData(localWindUp, 12.0F, 16.0F),
            new WindData(WindType.TO_FORTRESS_SOFT, 12.0F, 16.0F),
            new WindData(localWindUp, 99999.0F, 99999.0F)
        }, ListChangeMode.SEQUENCE);

        // Random.Range with equal float bounds returns that bound, so box1 is always 3.0, while
        // box2 is drawn from 47–48.
        var box1 = Random.Range(3.0F, 3.0F); // First Chance
        var box2 = Random.Range(47.0F, 48.0F); // Second Chance
        var boxTime1 = 0.0F;
        var boxTime2 = 0.0F;
        // A coin flip decides which carrier comes early. With a roll above 0.5, say 0.8, the
        // five-reward carrier leaves at 3 s and the single gold coin at 47–48 s. Otherwise,
        // including a roll of exactly 0.5, the gold coin comes at 3 s and the five-reward box
        // comes late.
        if ( Random.Range(0.0F, 1.0F) > 0.5F ) {
            boxTime1 = box1;
            boxTime2 = box2;
        }
        else  {
            boxTime2 = box1;
            boxTime1 = box2;
        }

        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(boxTime1, new [] { Box.Reward.REGULAR_WARRIOR, Box.Reward.FAST_WARRIOR, Box.Reward.FAST_WARRIOR, Box.Reward.FAST_WARRIOR, Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(boxTime2, new [] { Box.Reward.GOLD_COIN }, this.ComputeBoxCarrierSpeedMult()));

        var cooldown = 60.0F;
        // In this deferred set the cooldown is cooldown − 45 = 15 s, which equals the time left in
        // the 60-second window if it starts 45 s in. The last argument is -1, where
        // Assault35Repeat passes 0.05.
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(45, new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 10, cooldown-45.0F, 1.0F, false ),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MOVING_SHIELD_VIKING, 6, cooldown-45.0F, 1.0F, false )},  -1));

        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 24, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 10, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 4, cooldown, 1.0F, false)
            });

        this.SetProgressBarTime(cooldown, 1.0F);
        // As in Assault33Repeat and Assault34Repeat, FINAL_WAVE is set after only 10 s while the
        // timed carriers and the deferred setup keep running.
        yield return new WaitForSeconds(10.0F);
        this.assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Starts the 64-second bar first, then runs three stages separated by threat waits and ends by
    /// spawning the next wave 17 s into the final stage.
    /// </summary>
    public IEnumerator<YieldInstruction> Assault39Repeat() {
        this.SetProgressBarTime(64.0F, 1.0F);
        var cooldown = 20.0F;
        VikingSpawnPoint.instance.SpawnVehicle(12);
        // The vehicle spawned above gets 5 s before the first unit groups are set up.
        yield return new WaitForSeconds(5.0F);
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 6, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 10, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 4, cooldown, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MEDIUM_WARRIOR, 4, cooldown, 1.5F, false)
            });
        // The arguments are in the reverse order from the WaitForThreatLEqual calls in Assault32Repeat
        // and Assault35Repeat.
        yield return this.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 25.0F));

        cooldown = 20.0F;
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VIKING_LIGHT_WARRIOR, 7, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.MOVING_SHIELD_VIKING, 7, cooldown, 1.0F, false)
            });
        // The delay is used both to wait and to shorten the next groups' cooldown to 20 − 10 = 10
        // s, so both sets' cooldowns end about 20 s after the light and shield warriors were set
        // up.
        var delay = 10.0F;
        yield return new WaitForSeconds(delay);
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 6, cooldown - delay, 1.5F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.HELMETED_VIKING, 1, cooldown - delay, 1.5F, false)
            });
        // Both arguments are 0 here, unlike the (0, 25.0F) wait earlier.
        yield return this.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));

        // final wave ..
        VikingSpawnPoint.instance.SpawnVehicle(0);
        this.InitCamouflage(7, SpringScene.springCamouflage);
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WAVE_PREFIX00_FOOT_SOLDIER, 6, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.CAVALARY_ROME, 12, cooldown, 1.0F, false),
                new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 3, cooldown, 1.5F, false)
            });
        this.SetProgressBarTime(cooldown, 1.0F);
        // Waits 85% of the cooldown, 0.85 × 20 = 17 s, and then spawns the next wave, 3 s before
        // the 20 s given to the bar run out.
        yield return new WaitForSeconds(cooldown * 0.85F);
        this.SpawnNextWave();
        this.assaultState = AssaultState.FINAL_WAVE;
    }
}
