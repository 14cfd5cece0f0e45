/*
 * Spawns vikings on a timer, walks each along a child path and, when the path ends, launches it in
 * a ballistic arc toward the fortress. Update runs a small state machine: INIT counts down, JUMP
 * ticks every prefab entry's spawn timer and spawns when one is due, and PAUSE does nothing.
 * DoSetupPrefabsEx configures entries by viking type. SpawnCharacter resets the entry's timer and
 * registers OnVikingPathEnd as the callback for when the path ends.
 */
using UnityEngine;
using System;

[Serializable]
public class JumpBasePrefabData : VikingSpawnPoint.PrefabData
{
    public VikingSpawnPoint.VikingType vikingType;

    public JumpBasePrefabData()
    {
        vikingType = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
    }
}

[Serializable]
public class JumpBase : MonoBehaviour
{
    private SimplePath path;

    public JumpBaseState state = JumpBaseState.INIT;
    public float initDelay = 5;
    public float bombGravityModifier = 0.5f;
    private float initTime = 5;

    public JumpBasePrefabData[] prefabData;
    public virtual void Start() {
        // If there is no child named "Path", path stays null and that null is what spawned vikings
        // are given to follow.
        var pathObj = transform.FindChild("Path");
        if(pathObj)
        {
            path = pathObj.gameObject.GetComponent(typeof(SimplePath)) as SimplePath;
        }
    }

    public virtual void OnVikingPathEnd(Viking viking){
        // Only vikings with a non-negative vehicleIndex are launched; any other viking reaching
        // the path end is left alone.
        if(viking && viking.vehicleIndex >= 0)
        {
            viking.catapultGravity = Viking.g_VikingGravity;
            viking.catapultGlide = true;
            var fHasBomb = viking.HasBombs();
            var targetPos = new Vector3();
            var catapultGravity = 1f;
            var guessGravity = viking.catapultGravity;
            // Bomb carriers aim 2 to 10 units short of the fortress position, with gravity scaled
            // by bombGravityModifier and no glide. Other vikings aim 12 to 20 units short of the
            // glider attack position, at full gravity and with glide.
            if(fHasBomb){
                targetPos = Fortress.instance.GetPos();
                targetPos.x -=  UnityEngine.Random.Range(2f, 10f);
                catapultGravity = guessGravity *bombGravityModifier;
                viking.catapultGlide = false;
            }else{
                targetPos = Fortress.instance.gliderVikingAttackPos;
                targetPos.x -= UnityEngine.Random.Range(12f, 20f);
                catapultGravity = guessGravity;
                viking.catapultGlide = true;
            }
            var vLaunchVelocity = new Vector2();
            var vTarget = (Vector2) viking.trans.position;
            var distance = (vTarget - (Vector2)targetPos).magnitude;
            // Flight time is the straight-line distance at a constant speed; for example, a
            // distance of 20 at speed 10 gives fTime 2.
            var fTime = distance / ConstData.instance.catapultVikingSpeed;

            // Solves y = y0 + vy*t - 0.5*g*t*t for vy so the arc reaches the target height at
            // fTime. For example, a height change of -4 with g 2 and t 2 gives vy = (-4 + 4) / 2 =
            // 0.
            vLaunchVelocity.y = ((targetPos.y - vTarget.y) + 0.5f * catapultGravity * fTime * fTime) / fTime;
            vLaunchVelocity.x = (targetPos.x - vTarget.x) / fTime;
            // Bomb carriers pass the reduced gravity; other vikings instead get a second argument
            // between a third and two thirds of the flight time.
            if(viking.HasBombs())
                viking.StartCatapultLaunch((Vector3)vLaunchVelocity, 0, guessGravity *bombGravityModifier);
            else
                viking.StartCatapultLaunch((Vector3)vLaunchVelocity, fTime * UnityEngine.Random.Range(0.33f, 0.66f));
        }
    }

    public virtual void SpawnCharacter(int i){
        // The timer is reset and the next interval drawn before capacity is checked, so a turn
        // skipped because the spawn point is full still uses up one of the count decremented in
        // UpdateJump.
        prefabData[i].fLastTime = 0;
        prefabData[i].fNextSpawn = UnityEngine.Random.Range(prefabData[i].fSpawnMinTime, prefabData[i].fSpawnMaxTime);

        VikingSpawnPoint.VikingType type = prefabData[i].vikingType;

        if(!VikingSpawnPoint.instance.IsFull((int)type)){
            Viking viking = VikingSpawnPoint.instance.WarriorSpawn((int)type, false) as Viking;
            if(viking)
                viking.StartFollowPath(path, OnVikingPathEnd);
        }

    }
    public virtual void Update(){
        switch(state){
            case JumpBaseState.INIT:
                UpdateInit();
                break;
            case JumpBaseState.JUMP:
                UpdateJump();
                break;
            case JumpBaseState.PAUSE:
                return;
        }
    }

    public virtual void StartInit(){
        state = JumpBaseState.INIT;
        // Without StartInit, the first countdown runs from initTime's field value of 5 rather than
        // from initDelay.
        initTime = initDelay;
    }

    public virtual void UpdateInit(){
        initTime -= Time.deltaTime;

        if(initTime <= 0)
        {
            StartJump();
        }
    }

    public virtual void StartJump(){
        state = JumpBaseState.JUMP;
    }

    public virtual void UpdateJump(){
        for(int i = 0; i < prefabData.Length; i++)
        {
            // A maxSpawnCount of 0 means the entry is exhausted. Negative counts are never
            // decremented, so such entries spawn without limit.
            if(prefabData[i].spawnDisabled || prefabData[i].maxSpawnCount == 0)
            {
                continue;
            }

            prefabData[i].fLastTime += Time.deltaTime;
            if(prefabData[i].fLastTime >= prefabData[i].fNextSpawn)
            {
                if(prefabData[i].maxSpawnCount > 0)
                {
                    prefabData[i].maxSpawnCount--;
                }
                SpawnCharacter(i);
            }

        }
    }

    public virtual void StartPause(){
        state = JumpBaseState.PAUSE;
    }

    public virtual void SetupPrefabsEx(params VikingSpawnPoint.PrefabSetupData[] prefabSetupData){
        DoSetupPrefabsEx(prefabSetupData, prefabData);
    }

    public virtual void DoSetupPrefabsEx(VikingSpawnPoint.PrefabSetupData[] prefabSetupData, JumpBasePrefabData[] prefabDataList){
        for(int i = 0; i < prefabSetupData.Length; i++)
        {
            for(int j = 0; j < prefabDataList.Length; j++)
            {
                // Each setup item updates only the first entry of matching type; setup items with
                // no matching entry are ignored.
                if((int)prefabDataList[j].vikingType == prefabSetupData[i].type)
                {
                    JumpBasePrefabData prefabdata = prefabDataList[j];
                    prefabdata.spawnDisabled = prefabSetupData[i].spawnDisabled;
                    prefabdata.maxSpawnCount = prefabSetupData[i].maxSpawnCount;
                    if(!prefabdata.spawnDisabled && prefabdata.maxSpawnCount != 0)
                    {
                        // The setup's fSpawnMinTime is spread evenly over maxSpawnCount, and its
                        // fSpawnMaxTime becomes a window centred on that average. For example, 30
                        // and 4 with a count of 5 give a range of 4 to 8.
                        var fMiddTime = prefabSetupData[i].fSpawnMinTime/prefabdata.maxSpawnCount;
                        prefabdata.fSpawnMinTime = fMiddTime - prefabSetupData[i].fSpawnMaxTime * 0.5f;
                        prefabdata.fSpawnMaxTime = fMiddTime + prefabSetupData[i].fSpawnMaxTime * 0.5f;
                        prefabdata.fLastTime = 0;
                        prefabdata.fNextSpawn = UnityEngine.Random.Range(prefabdata.fSpawnMinTime, prefabdata.fSpawnMaxTime);
                    }
                    break;
                }
            }
        }
    }

    public virtual void Main() {
    }

}
