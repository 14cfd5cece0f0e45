/*
 * Plays game sound effects through one persistent AudioMgr singleton. Start loads every sound
 * type's clips from Resources into SoundData entries indexed by SoundType. One-shot requests pick
 * the next clip in a rotation and play through one shared AudioSource, while looped or
 * handle-based sounds claim a slot from a fixed pool of AudioSources wrapped in LoopAudioSource. A
 * request is skipped when audio is off in the current profile or when the same type played within
 * a frame window; positioned one-shots are also skipped when they lie too far past the screen
 * edges. Claimed pool slots sit in a compact active list, which Update walks each frame to fade
 * positioned loops and which PlayLoops pauses or resumes as a group.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

/// <summary>
/// Per-type state: the loaded clips, the index of the clip played last, the frame it was played on,
/// and an optional asset bundle that UnloadAssetBundles releases.
/// </summary>
[Serializable]
public class SoundData
{
    public object[] clipArray;
    
    /// <summary>
    /// Index into clipArray of the previous pick; each play advances it by a random step and wraps
    /// it back below clipArray.Length.
    /// </summary>
    public int lastSound;
    
    public int lastFrameDelay;
    
    public AssetBundle assetBundle;
    
    public SoundData()
    {
        // A frame far in the past, so the frame-window check passes on the first request for this
        // type.
        this.lastFrameDelay = -10000;
    }
}

/// <summary>
/// One slot of the loop pool; when trans is set, the slot's volume follows that transform's x
/// position relative to the screen edges.
/// </summary>
[Serializable]
public class LoopAudioSource
{
    public AudioSource loopAudioSource;
    
    public Transform trans;
    
    /// <summary>
    /// Volume used while the transform is at or inside the screen edges, before any fading.
    /// </summary>
    public float maxVolume;
    
    /// <summary>
    /// Position of this slot in AudioMgr's active list, or -1 when the slot is not listed.
    /// </summary>
    public int activeLoopIndex;
    
    public LoopAudioSource()
    {
        this.maxVolume = 1f;
        this.activeLoopIndex = -1;
    }
    
    public virtual void Resume()
    {
        if (loopAudioSource)
            loopAudioSource.Play();
    }
    
    public virtual void Pause()
    {
        if (loopAudioSource)
            loopAudioSource.Pause();
    }
    
    public virtual void Stop()
    {
        // An idle slot already has no clip, so stopping it again changes nothing.
        if (loopAudioSource && loopAudioSource.clip != null)
        {
            loopAudioSource.Stop();
            loopAudioSource.clip = null;
            // Clearing trans makes later Update calls return false without touching the volume.
            trans = null;
        }
    }
    
    public virtual bool Update()
    {
        if (trans && InputMgr.instance)
        {
            // The volume is reset to maxVolume on every call and then scaled, so fading never
            // builds up from frame to frame.
            loopAudioSource.volume = maxVolume;
            float v = trans.position.x;
            // Example: with maxVolume 1, leftMostX 10 and the transform at x 7, dist is 3 and the
            // volume becomes 1 × (1 − 3/6) = 0.5; at 6 or more units past an edge it reaches 0.
            float dist = InputMgr.instance.leftMostX - v;
            if (dist > 0)
                loopAudioSource.volume *= 1 - Mathf.Clamp01(dist / AudioMgr.MaxLoopSoundMargin);
            else
            {
                dist = v - InputMgr.instance.rightMostX;
                if (dist > 0)
                    loopAudioSource.volume *= 1 - Mathf.Clamp01(dist / AudioMgr.MaxLoopSoundMargin);
            }
            return true;
        }
        else
        {
            return false;
        }
    }
}

[Serializable]
public class AudioMgr : MonoBehaviour
{
    /// <summary>
    /// Distance in world x past either screen edge beyond which positioned one-shot effects are not
    /// played.
    /// </summary>
    [NonSerialized]
    public static float MaxSoundMargin = 3f;
    
    /// <summary>
    /// Distance past a screen edge over which positioned loops fade from maxVolume down to silence.
    /// </summary>
    [NonSerialized]
    public static float MaxLoopSoundMargin = 6f;
    
    /// <summary>
    /// Size of the loop pool, and so the largest number of loop handles that can exist at once.
    /// </summary>
    [NonSerialized]
    public static int MaxLoopAudioSource = 16;
    
    /// <summary>
    /// One entry per SoundType, filled by Start. Entries stay null until then, so play requests
    /// made earlier do nothing.
    /// </summary>
    private SoundData[] soundData;
    
    /// <summary>
    /// Resource folder for each sound type. The index must match the SoundType value, and there
    /// must be at least SOUND_COUNT entries because Start reads one path per type.
    /// </summary>
    private string[] soundDataURL;
    
    // special for positional sound effect
    private LoopAudioSource[] loopAudioSource;
    
    // dynamic list update
    private LoopAudioSource[] activeLoop;
    
    /// <summary>
    /// Number of leading activeLoop entries in use.
    /// </summary>
    private int activeLoopCount;
    
    /// <summary>
    /// Pool index where FindLoopAudioSource starts its scan; claiming a slot raises it and StopLoop
    /// lowers it.
    /// </summary>
    private int minFreeLoopIndex = 0;
    
    /// <summary>
    /// False while loops are paused through PlayLoops; a loop started in that state gets its clip
    /// but does not start playing.
    /// </summary>
    private bool playing = true;
    
    [NonSerialized]
    public static AudioMgr instance = null;
    
    private AudioSource oneShotAudioSource;
    
    /// <summary>
    /// Frame of the last character-hit arrow sound, used by PlayArrowImpactVsChar's own frame
    /// window.
    /// </summary>
    private int vsCharLastFrame;
    
    /// <summary>
    /// Default minimum number of frames between two plays of the same sound type.
    /// </summary>
    [NonSerialized]
    public static int soundFrameDelay = 16;
    
    public AudioClip windClip;
    
    // allow 1 same kind of sound every X frames
    [NonSerialized]
    public static int vsCharMaxDelay = 25;
    
    public AudioMgr()
    {
        // store clip array of all sound types
        this.soundData = new SoundData[(int)SoundType.SOUND_COUNT];
        // url of all audio resources
        this.soundDataURL = new string[] {
                // 0
                "Audio/FX/Impacts/arrow impacts/Twang",
                "Audio/FX/Impacts/arrow impacts/Thud",
                "Audio/FX/Impacts/arrow impacts/VsChar",
                "Audio/FX/Impacts/arrow impacts/Bush",
                "Audio/FX/Impacts/arrow impacts/VsRock",
                "Audio/FX/Impacts/arrow impacts/VsShield",
                "Audio/FX/Weapons/Shots/NormalArrow",
                "Audio/FX/Weapons/Shots/Flak",
                "Audio/FX/Weapons/Shots/Firecracker",
                "Audio/FX/Weapons/Shots/PowerArrow",
                // 10
                "Audio/FX/Impacts/rock_impacts/RockVsChar",
                "Audio/FX/Impacts/rock_impacts/RockVsVehicle",
                "Audio/FX/Impacts/rock_impacts/RockVsGround",
                "Audio/FX/Impacts/rock_impacts/RockVsRock",
                "Audio/FX/Impacts/rock_impacts/RockVsRam",
                "Audio/FX/Impacts/rock_impacts/VsPig",
                "Audio/FX/Impacts/rock_impacts/VsSoft",
                "Audio/FX/Impacts/rock_impacts/VsMetal",
                "Audio/FX/Impacts/rock_impacts/VsSlimy",
                "Audio/FX/Impacts/rock_impacts/VsCake",
                // 20
                "Audio/FX/Impacts/rock_impacts/VsTomatoe",
                "Audio/FX/Impacts/rock_impacts/VsBall",
                "Audio/FX/Impacts/rock_impacts/VsBell",
                "Audio/FX/Impacts/Bee",
                "Audio/FX/Door/MeleeAttack",
                "Audio/FX/Door/RockAttack",
                "Audio/FX/Door/RamAttack",
                "Audio/FX/Door/Open",
                "Audio/FX/Door/Close",
                "Audio/FX/Door/Destroy",
                // 30
                "Audio/FX/Voice/VikingCatapulted",
                "Audio/FX/Voice/VikingJump",
                "Audio/FX/Voice/PigRunning",
                "Audio/FX/Slingshot/RockType/Pig_Reload",
                "Audio/FX/Slingshot/RockType/Pig_Release",
                "Audio/FX/Slingshot/RockType/Hive_Reload",
                "Audio/FX/Slingshot/RockType/Hive_Release",
                "Audio/FX/Slingshot/RockType/Burning",
                "Audio/FX/Slingshot/RockType/Crusher",
                "Audio/FX/Slingshot/RockType/Rolling",
                // 40
                "Audio/FX/Slingshot/Reload",
                "Audio/FX/Slingshot/Release",
                "Audio/FX/Slingshot/Whosh",
                "Audio/FX/Explosion/Hive",
                "Audio/FX/Explosion/Rock",
                "Audio/FX/Explosion/BurningRock",
                "Audio/FX/Explosion/Flak",
                "Audio/FX/Explosion/Firecracker",
                "Audio/FX/Explosion/Barrel",
                "Audio/FX/Voice/RunnerCall",
                // 50
                "Audio/FX/Voice/RunnerScare",
                "Audio/FX/Death/DragonRockKill",
                "Audio/FX/Voice/LargeVikingHurt",
                "Audio/FX/Voice/LargeVikingAttack",
                "Audio/FX/Death/LargeViking",
                "Audio/FX/Death/Squash",
                "Audio/FX/Menu/PlanksDropDown",
                "Audio/FX/Menu/PlanksUp",
                "Audio/FX/Menu/PlanksHit",
                "Audio/FX/Menu/Push",
                // 60
                "Audio/FX/Menu/Release",
                "Audio/FX/Menu/PushBig",
                "Audio/FX/Menu/ReleaseBig",
                "Audio/FX/Menu/Coin",
                "Audio/FX/Menu/ItemSelect",
                "Audio/FX/Menu/ItemError",
                "Audio/FX/Menu/Star_01",
                "Audio/FX/Menu/Star_02",
                "Audio/FX/Menu/Star_03",
                "Audio/FX/Menu/ProgressBarLoop",
                // 70
                "Audio/FX/Menu/ProgressBarLevelUp",
                "Audio/FX/Menu/Vik_Gift_Good",
                "Audio/FX/Menu/Vik_Gift_Bad",
                "Audio/FX/Weapons/Shots/AirborneAttack",
                "Audio/FX/Weapons/Shots/AirborneAttack_Rock",
                "Audio/FX/Weapons/Shots/AxeAttack",
                "Audio/FX/Weapons/Shots/AxeDeflect",
                "Audio/FX/Vehicle/CatapultDig",
                "Audio/FX/Vehicle/CatapultReload",
                "Audio/FX/Vehicle/CatapultAttack",
                // 80
                "Audio/FX/Vehicle/Unbalanced",
                "Audio/FX/Vehicle/Destroy",
                "Audio/FX/Vehicle/ShieldDestroy",
                "Audio/FX/Spawn/Shield",
                "Audio/FX/Spawn/Helmet",
                "Audio/FX/Tower/TowerStep",
                "Audio/FX/Tower/TowerDestroy",
                "Audio/FX/Env/LightningBG",
                "Audio/FX/Env/LightningFG",
                "Audio/FX/Impacts/Runner/RunnerAttack",
                // 90
                "Audio/FX/Env/Sheep",
                "Audio/FX/Booster/Airstrike/Siren",
                "Audio/FX/Booster/Airstrike/Blast",
                "Audio/FX/Booster/BerserkerPrincess/Crash",
                "Audio/FX/Booster/BerserkerPrincess/Clang",
                "Audio/FX/Booster/FortressRepair",
                "Audio/FX/Voice/Furious",
                "Audio/FX/Voice/FuriousGiant",
                "Audio/FX/Booster/SuperRunner",
                "Audio/FX/Menu/Shop/Show",
                // 100
                "Audio/FX/Menu/Shop/Hide",
                "Audio/FX/Menu/Shop/Button",
                "Audio/FX/Menu/OnPlay",
                "Audio/FX/Menu/StageSelect",
                "Audio/FX/Impacts/Combo/01",
                "Audio/FX/Impacts/Combo/02",
                "Audio/FX/Impacts/Combo/03",
                "Audio/FX/Impacts/Combo/04",
                "Audio/FX/Impacts/Combo/05",
                "Audio/FX/Impacts/Combo/06",
                // 110
                "Audio/FX/Impacts/Combo/07",
                "Audio/FX/Impacts/Combo/End",
                "Audio/FX/Impacts/Combo/EndSoft",
                "Audio/FX/Voice/HappySoldiers",
                "Audio/FX/Voice/MeleeAttack",
                "Audio/FX/Voice/PrincessScream",
                "Audio/FX/Voice/RunnerRun",
                "Audio/FX/Voice/RunnerRunBack",
                "Audio/FX/Voice/RunnerRunScared",
                "Audio/FX/Vehicle/VehicleMove",
                // 120
                "Audio/FX/Vehicle/ShieldMove",
                "Audio/FX/Voice/dragonSolo",
                "Audio/FX/Voice/dragonGroup",
                "Audio/FX/Voice/dragonSoloHurt",
                "Audio/FX/Death/Burnout",
                "Audio/FX/Voice/PrincessSpeech",
                "Audio/FX/Voice/VikingSpeech",
                "Audio/FX/Voice/SoldierSpeech_01",
                "Audio/FX/Voice/SoldierSpeech_02",
                "Audio/FX/Voice/Taunt",
                // 130
                "Audio/FX/Voice/Snort",
                "Audio/FX/Booster/Use",
        };
        playing = true;
    }
    
    public virtual void Awake()
    {
        // Only the first AudioMgr to wake becomes instance; any later one tears itself down
        // instead.
        if (instance)
        {
            // destroy multiple gameObject
            Util.DestroyOffspring(this.gameObject);
            // destroy multiple instance
            GameObject.Destroy(this);
        }
        else
        {
            // init instance
            instance = this;
            // Keeps the manager and its loaded clips alive across scene loads.
            Util.RecursiveDontDestroyOnLoad(this.transform);
            InitAudioSources();
        }
    }
    
    public virtual void UnloadAssetBundles()
    {
        // Only bundles still held are unloaded, with their loaded objects, and each field is
        // cleared so a second call does not unload it again.
        if (!RuntimeServices.EqualityOperator(soundData, null))
        {
            int i = 0;
            for (i = 0; i < soundData.Length; i++)
                if (!RuntimeServices.EqualityOperator(soundData[i], null) && soundData[i].assetBundle != null)
                {
                    soundData[i].assetBundle.Unload(true);
                    soundData[i].assetBundle = null;
                }
        }
    }
    
    public virtual void OnDestroy()
    {
        UnloadAssetBundles();
        // Only the registered instance clears the static, so destroying a duplicate does not drop
        // the live manager.
        if (instance == this)
            instance = null;
    }
    
    public virtual void InitAudioSources()
    {
        // One-shot effects all use the AudioSource on this same object.
        if (oneShotAudioSource == null)
            oneShotAudioSource = this.audio;
        InitLoopAudioSource();
    }
    
    public virtual void Start()
    {
        // Load time is measured in milliseconds and logged in seconds.
        float now = Util.GetCurrentMSec();
        int i = 0;
        for (i = 0; i < soundData.Length; i++)
        {
            soundData[i] = new SoundData();
            // Loads every AudioClip under the type's resource path. An empty folder gives an empty
            // array, which the play methods skip.
            soundData[i].clipArray = Resources.LoadAll(soundDataURL[i], typeof(AudioClip));
        }
        Debug.Log(RuntimeServices.op_Addition("Audio load time: ", (Util.GetCurrentMSec() - now) / 1000f));
    }
    
    public virtual void Update()
    {
        UpdateLoopAudioSource();
    }
    
    public virtual void Play(object audioClip)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        // Plays the given clip directly, with no frame window and no distance check, at the shared
        // source's current volume.
        oneShotAudioSource.PlayOneShot(audioClip as AudioClip, oneShotAudioSource.volume);
    }
    
    public virtual void PlayDelayed(object audioClip, float delay)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        // The shared source's clip is overwritten by this call; the delay is in seconds.
        oneShotAudioSource.clip = audioClip as AudioClip;
        oneShotAudioSource.PlayDelayed(delay);
    }
    
    public virtual void PlayClip(SoundType type, float posX)
    {
        // Positioned one-shot at full volume with the default frame window.
        PlayClipEx(type, posX, 1f, soundFrameDelay);
    }
    
    public virtual void PlayClipEx(SoundType type, float posX, float vol, int delay)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        // check if the sound effect is too far from the screen
        if (InputMgr.instance)
        {
            // Example: with leftMostX 0 and posX −4, dist is 4 > 3, so nothing plays; at posX −2
            // the sound plays at full volume, because one-shots are not faded. Without an InputMgr
            // no distance check is made.
            float dist = InputMgr.instance.leftMostX - posX;
            if (dist > MaxSoundMargin)
                return;
            dist = posX - InputMgr.instance.rightMostX;
            if (dist > MaxSoundMargin)
                return;
        }
        // sound to be played
        SoundData snd = soundData[(int)type];
        // play the effect, unless it is played a few frames before
        if (!RuntimeServices.EqualityOperator(snd, null) && Mathf.Abs(GlobalObj.instance.frameCount - snd.lastFrameDelay) > delay)
        {
            // Example with delay 16: a play at frame 100 blocks this type until frame 117, the
            // first frame where |frame − 100| > 16. The frame is recorded before the clip count is
            // checked, so a type with no clips still opens a new window.
            snd.lastFrameDelay = GlobalObj.instance.frameCount;
            int n = snd.clipArray.Length;
            if (n > 0)
            {
                // Random.Range with ints excludes its upper bound, so the step runs from 1 to n −
                // 2 (always 1 when n ≤ 3) and is never n. With two or more clips the same clip is
                // never played twice in a row, and one subtraction keeps the index below n.
                // Example: n = 4, lastSound 3 and step 2 give 5, which wraps to 1.
                snd.lastSound += Mathf.Max(1, UnityEngine.Random.Range(0, n - 1));
                if (snd.lastSound >= n)
                    snd.lastSound -= n;
                // Here vol is passed on as the one-shot volume scale as it is, while the
                // unpositioned overload multiplies it by the shared source's volume.
                oneShotAudioSource.PlayOneShot(snd.clipArray[snd.lastSound] as AudioClip, vol);
            }
        }
    }
    
    public virtual void PlayClip(SoundType type)
    {
        // Unpositioned one-shot at full volume with the default frame window.
        PlayClipEx(type, 1f, soundFrameDelay);
    }
    
    public virtual void PlayClipEx(SoundType type, float vol, int delay)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        // sound to be played
        SoundData snd = soundData[(int)type];
        // play the effect, unless it is played a few frames before
        if (!RuntimeServices.EqualityOperator(snd, null) && Mathf.Abs(GlobalObj.instance.frameCount - snd.lastFrameDelay) > delay)
        {
            snd.lastFrameDelay = GlobalObj.instance.frameCount;
            int n = snd.clipArray.Length;
            if (n > 0)
            {
                snd.lastSound += Mathf.Max(1, UnityEngine.Random.Range(0, n - 1));
                if (snd.lastSound >= n)
                    snd.lastSound -= n;
                // No distance check is made here; the same frame window and clip rotation apply as
                // in the positioned overload.
                oneShotAudioSource.PlayOneShot(snd.clipArray[snd.lastSound] as AudioClip, oneShotAudioSource.volume * vol);
            }
        }
    }
    
    // private. finds the first available loop audio source
    private int FindLoopAudioSource()
    {
        // The scan begins at minFreeLoopIndex, so a slot below it is only reconsidered once
        // StopLoop lowers the hint. Returns -1 when no slot from there on is idle.
        int i;
        for (i = minFreeLoopIndex; i < loopAudioSource.Length; i++)
            if (!loopAudioSource[i].loopAudioSource.isPlaying)
                return i;
        return -1;
    }
    
    public virtual void AddActiveLoop(LoopAudioSource loop)
    {
        // When the list is full, the slot stays unlisted and its activeLoopIndex stays -1.
        if (activeLoopCount >= activeLoop.Length)
            return;
        activeLoop[activeLoopCount] = loop;
        loop.activeLoopIndex = activeLoopCount;
        activeLoopCount++;
    }
    
    public virtual void RemoveActiveLoop(LoopAudioSource loop)
    {
        // Only listed slots are removed; calling this for an unlisted slot does nothing.
        if (loop.activeLoopIndex >= 0)
        {
            // decrease number in list
            if (activeLoopCount > 0)
            {
                int lastLoopIndex = activeLoopCount - 1;
                // Removal moves the last entry into the freed place and shrinks the count, so list
                // order is not kept. Example: with three entries, removing index 0 moves the entry
                // at 2 to index 0 and sets its activeLoopIndex to 0.
                if (lastLoopIndex != loop.activeLoopIndex)
                {
                    LoopAudioSource temp = activeLoop[lastLoopIndex];
                    activeLoop[loop.activeLoopIndex] = temp;
                    temp.activeLoopIndex = loop.activeLoopIndex;
                }
                activeLoopCount--;
            }
            loop.activeLoopIndex = -1;
        }
    }
    
    public virtual void InitLoopAudioSource()
    {
        // The guard keeps repeated calls from adding more AudioSource components.
        if (RuntimeServices.op_Equality(loopAudioSource, null))
        {
            loopAudioSource = new LoopAudioSource[MaxLoopAudioSource];
            int i;
            for (i = 0; i < loopAudioSource.Length; i++)
            {
                loopAudioSource[i] = new LoopAudioSource();
                // Each pool slot is an AudioSource component added to this object, set to loop and
                // not to start on its own.
                loopAudioSource[i].loopAudioSource = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
                if (loopAudioSource[i].loopAudioSource != null)
                {
                    loopAudioSource[i].loopAudioSource.loop = true;
                    loopAudioSource[i].loopAudioSource.playOnAwake = false;
                }
            }
            // Same length as the pool, so every slot can be listed at once.
            activeLoop = new LoopAudioSource[loopAudioSource.Length];
            activeLoopCount = 0;
        }
    }
    
    /// <summary>
    /// Returns a pool index like PlayLoop, but with looping off: the clip plays once, and the slot
    /// stays in the active list until StopLoop.
    /// </summary>
    public virtual int PlayHandle(SoundType type)
    {
        // special for positional sound effect
        // play looped audio and keep the handle
        return PlayLoopEx(type, null, 1f, soundFrameDelay, false, false);
    }
    
    public virtual int PlayLoop(SoundType type)
    {
        return PlayLoopEx(type, null, 1f, soundFrameDelay, true, false);
    }
    
    public virtual int PlayLoop(SoundType type, Transform trans)
    {
        return PlayLoopEx(type, trans, 1f, soundFrameDelay, true, false);
    }
    
    public virtual int PlayLoopEx(SoundType type, Transform trans, float vol, int delay, bool loop, bool pauseOverride)
    {
        // Returns the pool index as a handle for StopLoop. It returns -1 when audio is off, the
        // frame window blocks the request, the type has no clips or no slot is idle.
        int delayTime = 0;
        // sound to be played
        var i = this;
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return -1;
        SoundData snd = soundData[(int)type];
        // play the effect, unless it is played a few frames before
        if (!RuntimeServices.EqualityOperator(snd, null) && Mathf.Abs(GlobalObj.instance.frameCount - snd.lastFrameDelay) > delay)
        {
            snd.lastFrameDelay = GlobalObj.instance.frameCount;
            int n = snd.clipArray.Length;
            if (n > 0)
            {
                snd.lastSound += Mathf.Max(1, UnityEngine.Random.Range(0, n - 1));
                if (snd.lastSound >= n)
                    snd.lastSound -= n;
                // check for available
                int index = i.FindLoopAudioSource();
                if (index >= 0)
                {
                    // The next search starts after the claimed slot.
                    minFreeLoopIndex = index + 1;
                    LoopAudioSource l = loopAudioSource[index];
                    l.maxVolume = vol;
                    l.trans = trans;
                    // A reused slot that is still listed is not added a second time.
                    if (l.activeLoopIndex < 0)
                        AddActiveLoop(l);
                    // With a transform, the volume is computed from its position right away, and
                    // Update keeps adjusting it each frame; without one, the volume stays at vol.
                    if (trans)
                    {
                        l.Update();
                    }
                    else
                    {
                        l.loopAudioSource.volume = vol;
                    }
                    l.loopAudioSource.loop = loop;
                    l.loopAudioSource.clip = snd.clipArray[snd.lastSound] as AudioClip;
                    // pauseOverride starts the clip even while loops are paused. Otherwise a
                    // paused manager only assigns the clip, and PlayLoops(true) starts it later
                    // through Resume. delayTime is 0, so playback starts without delay.
                    if (playing || pauseOverride)
                        l.loopAudioSource.Play((ulong)delayTime);
                    return index;
                }
            }
        }
        return -1;
    }
    
    public virtual void StopLoop(int index)
    {
        // Out-of-range handles, including the -1 returned by a failed play, are ignored.
        if (index >= 0 && index < loopAudioSource.Length)
        {
            LoopAudioSource e = loopAudioSource[index];
            if (!RuntimeServices.EqualityOperator(e, null))
            {
                RemoveActiveLoop(e);
                e.Stop();
                // Lowers the search hint so that the next FindLoopAudioSource finds the freed
                // slot.
                minFreeLoopIndex = Mathf.Min(index, minFreeLoopIndex);
            }
        }
    }
    
    public virtual void PlayLoops(bool b)
    {
        // Passing the current state again does nothing.
        if (b != playing)
        {
            playing = b;
            int i;
            for (i = activeLoopCount - 1; i >= 0; i--)
                if (activeLoop[i] != null)
                {
                    if (playing)
                        activeLoop[i].Resume();
                    else
                    {
                        activeLoop[i].Pause();
                    }
                }
        }
    }
    
    public virtual void StopAllLoops()
    {
        int i = 0;
        // Walks every slot, idle ones included. Stopping an idle slot only moves the hint, which
        // ends at 0.
        for (i = loopAudioSource.Length - 1; i >= 0; i--)
            StopLoop(i);
    }
    
    public virtual void UpdateLoopAudioSource()
    {
        int i;
        // While loops are paused, volumes are not recomputed.
        if (playing)
        {
            for (i = activeLoopCount - 1; i >= 0; i--)
                if (activeLoop[i] != null)
                {
                    activeLoop[i].Update();
                }
        }
    }
    
    public virtual void OnLevelWasLoaded()
    {
        if (!RuntimeServices.EqualityOperator(soundData, null))
        {
            int i = 0;
            for (i = 0; i < soundData.Length; i++)
                if (!RuntimeServices.EqualityOperator(soundData[i], null))
                {
                    // Restores the value set at construction for every type, so each type counts
                    // as not recently played.
                    soundData[i].lastFrameDelay = -10000;
                }
        }
    }
    
    public virtual void ForcePlayClip(SoundType type)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        // sound to be played
        SoundData snd = soundData[(int)type];
        // Works like PlayClipEx but skips the frame window and records no frame, so it is never
        // blocked and does not block later throttled plays.
        if (!RuntimeServices.EqualityOperator(snd, null))
        {
            int n = snd.clipArray.Length;
            if (n > 0)
            {
                snd.lastSound += Mathf.Max(1, UnityEngine.Random.Range(0, n - 1));
                if (snd.lastSound >= n)
                    snd.lastSound -= n;
                oneShotAudioSource.PlayOneShot(snd.clipArray[snd.lastSound] as AudioClip, oneShotAudioSource.volume);
            }
        }
    }
    
    public virtual void PlayArrowImpactTwang(float posX)
    {
        PlayClip(SoundType.ARROW_TWANG, posX);
    }
    
    public virtual void PlayArrowImpactThud(float posX)
    {
        PlayClip(SoundType.ARROW_THUD, posX);
    }
    
    public virtual void PlayArrowImpactShield(float posX)
    {
        PlayClip(SoundType.ARROWPROOF_IMPACT, posX);
    }
    
    public virtual void PlayArrowImpactVsChar(float posX)
    {
        // Character hits have their own window of vsCharMaxDelay frames on top of the per-type
        // one, and a thud plays inside it instead. Example: a hit at frame 100 plays the character
        // sound, a hit at frame 110 plays a thud, and from frame 126 the character sound is
        // allowed again.
        if (Mathf.Abs(GlobalObj.instance.frameCount - vsCharLastFrame) > vsCharMaxDelay)
        {
            vsCharLastFrame = GlobalObj.instance.frameCount;
            PlayClip(SoundType.ARROW_VS_CHAR, posX);
        }
        else
            PlayArrowImpactThud(posX);
    }
    
    public virtual void Main()
    {
    }
}
