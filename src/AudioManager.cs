using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;

/// <summary>
/// The game's sound front over FMOD Studio. Keeps track of the sound effects, music and ambience it
/// plays, applies the three volume settings and sets event and global parameters.
/// </summary>
public class AudioManager : MonoBehaviour
{
    #region Fields
    private const int MAX_CHANNELS = 512;

    /// <summary>
    /// Most instances of one sound effect kept at once; one more stops the oldest.
    /// </summary>
    private const int MAX_SOUND_EFFECT_INSTANCES = 16;

    /// <summary>
    /// Surface sounds per surface, in DynamicAudioType order: climb steps, climb block, climb edge,
    /// jumping, steps, touch ground.
    /// </summary>
    private static readonly Dictionary<SurfaceType, SoundEffectName[]> DYNAMIC_SOUND_EFFECTS = new Dictionary<SurfaceType, SoundEffectName[]>()
    {
        {
            SurfaceType.GRASS, new SoundEffectName[]
            {
                SoundEffectName.PLAYER_CLIMBING1_GRASS, SoundEffectName.PLAYER_CLIMBING2_GRASS, SoundEffectName.PLAYER_CLIMBING3_GRASS,
                SoundEffectName.PLAYER_JUMPING_GRASS, SoundEffectName.PLAYER_STEPS_GRASS, SoundEffectName.PLAYER_TOUCHGROUND_GRASS
            }
        },
        {
            SurfaceType.STONE, new SoundEffectName[]
            {
                SoundEffectName.PLAYER_CLIMBING1_STONE, SoundEffectName.PLAYER_CLIMBING2_STONE, SoundEffectName.PLAYER_CLIMBING3_STONE,
                SoundEffectName.PLAYER_JUMPING_STONE, SoundEffectName.PLAYER_STEPS_STONE, SoundEffectName.PLAYER_TOUCHGROUND_STONE
            }
        },
        {
            SurfaceType.AS_STONE, new SoundEffectName[]
            {
                SoundEffectName.PLAYER_CLIMBING1_ASSTONE, SoundEffectName.PLAYER_CLIMBING2_ASSTONE, SoundEffectName.PLAYER_CLIMBING3_ASSTONE,
                SoundEffectName.PLAYER_JUMPING_ASSTONE, SoundEffectName.PLAYER_STEPS_ASSTONE, SoundEffectName.PLAYER_TOUCHGROUND_ASSTONE
            }
        }
    };

    private static AudioManager instance = null;

    private FMOD.Studio.System studioSystem;
    private readonly List<Bank> banks = new List<Bank>();

    private readonly Dictionary<string, List<EventInstance>> soundEffects = new Dictionary<string, List<EventInstance>>();
    private readonly Dictionary<string, List<EventInstance>> loopingSoundEffects = new Dictionary<string, List<EventInstance>>();
    private readonly Dictionary<string, EventInstance> musics = new Dictionary<string, EventInstance>();
    private readonly Dictionary<string, EventInstance> ambiences = new Dictionary<string, EventInstance>();
    private readonly Dictionary<DynamicAudioType, EventInstance> dynamicSoundEffects = new Dictionary<DynamicAudioType, EventInstance>();
    private readonly Dictionary<DynamicAudioType, EventInstance> dynamicLoopingSoundEffects = new Dictionary<DynamicAudioType, EventInstance>();

    private float sfxVolume = 1f;
    private float musicVolume = 1f;
    private float ambienceVolume = 1f;
    private float musicVolumeScale = 1f;
    #endregion Fields

    #region Properties
    /// <summary>
    /// The one AudioManager: the one already in the scene, or else a new one on its own GameObject,
    /// kept across scene loads.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AudioManager>();
            }
            if (instance == null)
            {
                instance = new GameObject("AudioManager").AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    public float SfxVolume
    {
        get { return sfxVolume; }
        set
        {
            sfxVolume = value;
            ApplyVolume(soundEffects, sfxVolume);
            ApplyVolume(loopingSoundEffects, sfxVolume);
        }
    }

    /// <summary>
    /// The music volume setting; ScaleMusicVolume scales it further while set.
    /// </summary>
    public float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = value;
            ApplyVolume(musics, musicVolume * musicVolumeScale);
        }
    }

    public float AmbienceVolume
    {
        get { return ambienceVolume; }
        set
        {
            ambienceVolume = value;
            ApplyVolume(ambiences, ambienceVolume);
        }
    }
    #endregion Properties

    #region Unity Methods
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!studioSystem.isValid())
        {
            return;
        }
        studioSystem.update();
        RemoveFinished(soundEffects);
        RemoveFinished(loopingSoundEffects);
        RemoveFinished(musics);
        RemoveFinished(ambiences);
    }

    private void OnDestroy()
    {
        if (!ReferenceEquals(instance, this))
        {
            return;
        }
        if (studioSystem.isValid())
        {
            studioSystem.release();
        }
        banks.Clear();
        soundEffects.Clear();
        loopingSoundEffects.Clear();
        musics.Clear();
        ambiences.Clear();
        dynamicSoundEffects.Clear();
        dynamicLoopingSoundEffects.Clear();
        instance = null;
    }
    #endregion Unity Methods

    #region Public Methods
    /// <summary>
    /// Starts the FMOD Studio system with no bank, once; later calls keep what is loaded and playing.
    /// </summary>
    public void Initialize()
    {
        if (studioSystem.isValid())
        {
            return;
        }
        FMOD.RESULT result = FMOD.Studio.System.create(out studioSystem);
        if (result == FMOD.RESULT.OK)
        {
            result = studioSystem.initialize(MAX_CHANNELS, FMOD.Studio.INITFLAGS.NORMAL, FMOD.INITFLAGS.NORMAL, System.IntPtr.Zero);
        }
        if (result != FMOD.RESULT.OK)
        {
            Debug.LogError("AudioManager: FMOD Studio system could not start: " + result);
        }
    }

    /// <summary>
    /// Starts the system and loads the master bank and its strings bank from the general asset
    /// bundle. The banks are loaded once and stay loaded for the whole run.
    /// </summary>
    public void Initialize(TextAsset masterBank, TextAsset masterStringBank)
    {
        Initialize();
        if (banks.Count > 0)
        {
            return;
        }
        LoadBank(masterBank);
        LoadBank(masterStringBank);
    }

    /// <summary>
    /// Plays a one-shot sound effect. With allowMultiple it may overlap earlier ones of the same path;
    /// without, it restarts: the earlier ones are stopped first.
    /// </summary>
    public void PlaySoundEffect(string path, bool allowMultiple = false)
    {
        StartSoundEffect(path, allowMultiple);
    }

    /// <summary>
    /// Starts a looping sound effect and returns its instance. With allowMultiple every call starts
    /// a new loop (stop it by instance); without, a loop of the same path already playing goes on
    /// and is returned.
    /// </summary>
    public EventInstance PlayLoopingSoundEffect(string path, bool allowMultiple = false)
    {
        List<EventInstance> playing = GetInstances(loopingSoundEffects, path);
        if (!allowMultiple)
        {
            foreach (EventInstance eventInstance in playing)
            {
                if (IsActive(eventInstance))
                {
                    return eventInstance;
                }
            }
        }
        EventInstance created = StartInstance(path, sfxVolume);
        if (created.isValid())
        {
            playing.Add(created);
        }
        return created;
    }

    /// <summary>
    /// Stops every looping sound effect of this path.
    /// </summary>
    public void StopLoopingSoundEffect(string path)
    {
        List<EventInstance> playing;
        if (path != null && loopingSoundEffects.TryGetValue(path, out playing))
        {
            StopInstances(playing);
        }
    }

    public void StopLoopingSoundEffect(EventInstance eventInstance)
    {
        foreach (List<EventInstance> playing in loopingSoundEffects.Values)
        {
            playing.Remove(eventInstance);
        }
        StopInstance(eventInstance);
    }

    /// <summary>
    /// Starts the music of this path unless it is already playing; other music goes on.
    /// </summary>
    public void PlayMusic(string path)
    {
        PlayTracked(musics, path, musicVolume * musicVolumeScale);
    }

    public void StopMusic(string path)
    {
        StopTracked(musics, path);
    }

    public void StopAllMusic()
    {
        StopAllTracked(musics);
    }

    /// <summary>
    /// Scales the music volume setting by this factor (not cumulative: 1 restores it).
    /// </summary>
    public void ScaleMusicVolume(float scale)
    {
        musicVolumeScale = scale;
        ApplyVolume(musics, musicVolume * musicVolumeScale);
    }

    /// <summary>
    /// Starts the ambience of this path unless it is already playing; other ambience goes on.
    /// </summary>
    public void PlayAmbience(string path)
    {
        PlayTracked(ambiences, path, ambienceVolume);
    }

    public void StopAmbience(string path)
    {
        StopTracked(ambiences, path);
    }

    public void StopAllAmbience()
    {
        StopAllTracked(ambiences);
    }

    /// <summary>
    /// Whether a sound effect, loop, music or ambience of this path is playing.
    /// </summary>
    public bool IsPlaying(string path)
    {
        return GetPlaying(path).Any();
    }

    /// <summary>
    /// Sets the parameter (named as the AudioParameterType member) on every playing instance of this path.
    /// </summary>
    public void SetSoundParameter(AudioParameterType parameter, float value, string path)
    {
        foreach (EventInstance eventInstance in GetPlaying(path))
        {
            eventInstance.setParameterByName(parameter.ToString(), value);
        }
    }

    /// <summary>
    /// play true plays the player's surface sound of this type once; false stops it. SurfaceType.NONE
    /// means the surface the player stands on (PlayerGlobalStatus.currentSurfaceStanding).
    /// </summary>
    public void ProcessDynamicSoundEffect(DynamicAudioType type, bool play, SurfaceType surface)
    {
        EventInstance current;
        if (!play)
        {
            if (dynamicSoundEffects.TryGetValue(type, out current))
            {
                StopInstance(current);
                dynamicSoundEffects.Remove(type);
            }
            return;
        }
        string path = GetDynamicSoundPath(type, surface);
        if (path == null)
        {
            return;
        }
        dynamicSoundEffects[type] = StartSoundEffect(path, false);
    }

    /// <summary>
    /// play true starts looping the player's surface sound of this type (switching loops when the
    /// surface changed); false stops the loop of this type, whatever the surface given.
    /// SurfaceType.NONE means the surface the player stands on.
    /// </summary>
    public void ProcessLoopingDynamicSoundEffect(DynamicAudioType type, bool play, SurfaceType surface)
    {
        EventInstance current;
        bool looping = dynamicLoopingSoundEffects.TryGetValue(type, out current) && IsActive(current);
        if (!play)
        {
            if (looping)
            {
                StopLoopingSoundEffect(current);
            }
            dynamicLoopingSoundEffects.Remove(type);
            return;
        }
        string path = GetDynamicSoundPath(type, surface);
        if (path == null)
        {
            return;
        }
        if (looping)
        {
            string currentPath = null;
            EventDescription description;
            if (current.getDescription(out description) == FMOD.RESULT.OK)
            {
                description.getPath(out currentPath);
            }
            if (currentPath == path)
            {
                return;
            }
            StopLoopingSoundEffect(current);
        }
        EventInstance created = PlayLoopingSoundEffect(path, true);
        if (created.isValid())
        {
            dynamicLoopingSoundEffects[type] = created;
        }
        else
        {
            dynamicLoopingSoundEffects.Remove(type);
        }
    }

    /// <summary>
    /// The world-rotation slider is being dragged: value is in quarter turns (-1 left, 0 still, 1 right).
    /// </summary>
    public void OnWorldRotationParameterTemporary(float value)
    {
        SetWorldRotationParameter(value);
    }

    /// <summary>
    /// A world rotation was made: value is its step (1 clockwise, -1 counterclockwise, 2 double, 0 none).
    /// </summary>
    public void OnWorldRotationParameterFinal(float value)
    {
        SetWorldRotationParameter(value);
    }
    #endregion Public Methods

    #region Private Methods
    private void LoadBank(TextAsset bankAsset)
    {
        if (bankAsset == null)
        {
            Debug.LogWarning("AudioManager: a bank asset is missing.");
            return;
        }
        Bank bank;
        FMOD.RESULT result = studioSystem.loadBankMemory(bankAsset.bytes, LOAD_BANK_FLAGS.NORMAL, out bank);
        if (result == FMOD.RESULT.OK)
        {
            banks.Add(bank);
        }
        else
        {
            Debug.LogError("AudioManager: bank " + bankAsset.name + " could not be loaded: " + result);
        }
    }

    /// <summary>
    /// Makes and starts an instance of the event at this path, or returns an invalid one.
    /// </summary>
    private EventInstance StartInstance(string path, float volume)
    {
        Initialize();
        EventDescription description;
        EventInstance created = new EventInstance();
        FMOD.RESULT result = studioSystem.getEvent(path, out description);
        if (result == FMOD.RESULT.OK)
        {
            result = description.createInstance(out created);
        }
        if (result != FMOD.RESULT.OK)
        {
            Debug.LogWarning("AudioManager: cannot play " + path + ": " + result);
            return new EventInstance();
        }
        created.setVolume(volume);
        created.start();
        return created;
    }

    private EventInstance StartSoundEffect(string path, bool allowMultiple)
    {
        List<EventInstance> playing = GetInstances(soundEffects, path);
        if (!allowMultiple)
        {
            StopInstances(playing);
        }
        EventInstance created = StartInstance(path, sfxVolume);
        if (!created.isValid())
        {
            return created;
        }
        // A one-shot is released at once: FMOD frees it when it ends.
        created.release();
        playing.Add(created);
        while (playing.Count > MAX_SOUND_EFFECT_INSTANCES)
        {
            StopInstance(playing[0]);
            playing.RemoveAt(0);
        }
        return created;
    }

    private void PlayTracked(Dictionary<string, EventInstance> tracked, string path, float volume)
    {
        EventInstance current;
        if (path == null || (tracked.TryGetValue(path, out current) && IsActive(current)))
        {
            return;
        }
        EventInstance created = StartInstance(path, volume);
        if (created.isValid())
        {
            tracked[path] = created;
        }
    }

    private static void StopTracked(Dictionary<string, EventInstance> tracked, string path)
    {
        EventInstance current;
        if (path != null && tracked.TryGetValue(path, out current))
        {
            StopInstance(current);
            tracked.Remove(path);
        }
    }

    private static void StopAllTracked(Dictionary<string, EventInstance> tracked)
    {
        foreach (EventInstance eventInstance in tracked.Values)
        {
            StopInstance(eventInstance);
        }
        tracked.Clear();
    }

    private static void StopInstance(EventInstance eventInstance)
    {
        if (!eventInstance.isValid())
        {
            return;
        }
        eventInstance.stop(STOP_MODE.ALLOWFADEOUT);
        eventInstance.release();
    }

    private static void StopInstances(List<EventInstance> instances)
    {
        foreach (EventInstance eventInstance in instances)
        {
            StopInstance(eventInstance);
        }
        instances.Clear();
    }

    /// <summary>
    /// Playing, starting or sustaining; an instance that is stopping or stopped no longer counts.
    /// </summary>
    private static bool IsActive(EventInstance eventInstance)
    {
        if (!eventInstance.isValid())
        {
            return false;
        }
        PLAYBACK_STATE state;
        eventInstance.getPlaybackState(out state);
        return state != PLAYBACK_STATE.STOPPED && state != PLAYBACK_STATE.STOPPING;
    }

    private static List<EventInstance> GetInstances(Dictionary<string, List<EventInstance>> instances, string path)
    {
        List<EventInstance> list;
        if (!instances.TryGetValue(path ?? string.Empty, out list))
        {
            list = new List<EventInstance>();
            instances[path ?? string.Empty] = list;
        }
        return list;
    }

    private IEnumerable<EventInstance> GetPlaying(string path)
    {
        if (path == null)
        {
            yield break;
        }
        List<EventInstance> list;
        EventInstance single;
        if (soundEffects.TryGetValue(path, out list))
        {
            foreach (EventInstance eventInstance in list)
            {
                if (IsActive(eventInstance))
                {
                    yield return eventInstance;
                }
            }
        }
        if (loopingSoundEffects.TryGetValue(path, out list))
        {
            foreach (EventInstance eventInstance in list)
            {
                if (IsActive(eventInstance))
                {
                    yield return eventInstance;
                }
            }
        }
        if (musics.TryGetValue(path, out single) && IsActive(single))
        {
            yield return single;
        }
        if (ambiences.TryGetValue(path, out single) && IsActive(single))
        {
            yield return single;
        }
    }

    private static void ApplyVolume(Dictionary<string, List<EventInstance>> instances, float volume)
    {
        foreach (List<EventInstance> list in instances.Values)
        {
            foreach (EventInstance eventInstance in list)
            {
                eventInstance.setVolume(volume);
            }
        }
    }

    private static void ApplyVolume(Dictionary<string, EventInstance> instances, float volume)
    {
        foreach (EventInstance eventInstance in instances.Values)
        {
            eventInstance.setVolume(volume);
        }
    }

    private static void RemoveFinished(Dictionary<string, List<EventInstance>> instances)
    {
        foreach (List<EventInstance> list in instances.Values)
        {
            list.RemoveAll(eventInstance => !IsActive(eventInstance));
        }
    }

    private static void RemoveFinished(Dictionary<string, EventInstance> instances)
    {
        List<string> finished = new List<string>();
        foreach (KeyValuePair<string, EventInstance> pair in instances)
        {
            if (!IsActive(pair.Value))
            {
                finished.Add(pair.Key);
            }
        }
        foreach (string path in finished)
        {
            instances.Remove(path);
        }
    }

    /// <summary>
    /// The path of the player's surface sound, or null when the surface has no sounds.
    /// </summary>
    private static string GetDynamicSoundPath(DynamicAudioType type, SurfaceType surface)
    {
        if (surface == SurfaceType.NONE)
        {
            PlayerGlobalStatus status = ScriptableObjectsCache.PLAYERGLOBALSTATUS;
            surface = status != null ? status.currentSurfaceStanding : SurfaceType.NONE;
        }
        SoundEffectName[] sounds;
        if (!DYNAMIC_SOUND_EFFECTS.TryGetValue(surface, out sounds))
        {
            return null;
        }
        return TetragonConstants.FMODEventsPath.eventPaths[sounds[(int)type]];
    }

    /// <summary>
    /// WORLD_ROTATION_VALUE is a global parameter from 0 (turning left) through 0.5 (still) to 1
    /// (turning right), so quarter turns map to 0.5 + turns / 2, clamped.
    /// </summary>
    private void SetWorldRotationParameter(float quarterTurns)
    {
        Initialize();
        studioSystem.setParameterByName(AudioParameterType.WORLD_ROTATION_VALUE.ToString(), Mathf.Clamp01(0.5f + quarterTurns * 0.5f));
    }
    #endregion Private Methods
}
