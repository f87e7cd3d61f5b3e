/*
 * Caches each sound's settings and loaded clips under its key the first time it is requested. On
 * every play it attaches a new AudioSource to this object, configures it from those cached
 * settings and hands it to a coroutine. The coroutine polls until the clip data has loaded, starts
 * playback and records the source in the live list. For non-looping clips it also schedules
 * removal after the playback time. Stop, that timeout and a failed load all end in EndSource,
 * which stops, unlists and destroys the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Loads sounds from StreamingAssets as .wav and creates a new AudioSource component per play,
/// removing non-looping ones once the clip has played through.
/// </summary>
public class AudioManager : MonoBehaviour
    {
    /// <summary>
    /// Set only by the first instance whose Awake runs; any later instance leaves it unchanged.
    /// </summary>
    public static AudioManager Instance;
    private const string FileType = ".wav";
    /// <summary>
    /// Every clip path is appended to this together with FileType, so a path "Music/theme" loads
    /// &lt;dataPath&gt;/StreamingAssets/Music/theme.wav.
    /// </summary>
    private string _assetPath;

    public SoundScriptable[] DefaultSoundsToLoad;

    /// <summary>
    /// Holds only sources that have actually started playing; they are added after loading finishes
    /// and removed in EndSource.
    /// </summary>
    List<AudioSource> _audioSources;
    /// <summary>
    /// Keyed by SoundScriptable.Key, and the first registration of a key wins, so a later
    /// scriptable with the same key reuses the earlier info and clips.
    /// </summary>
    Dictionary<string, SoundInfo> _soundInfoDictionary;

    #region INIT

    public void Awake()
        {
        Initialize();
        }

    private void Initialize()
        {
        _assetPath = Application.dataPath + "/StreamingAssets/";

        _soundInfoDictionary = new Dictionary<string, SoundInfo>();
        _audioSources = new List<AudioSource>();

        if (Instance == null)
            Instance = this;

        // Preloading here starts loading these clips during Awake instead of on their first play.
        foreach (SoundScriptable s in DefaultSoundsToLoad)
            AddSound(s);
        }

    #endregion

    #region PLAY

    public void Play(SoundScriptable sound, float pitchModifier = 0)
        {
        Play(GetSoundInfo(sound), pitchModifier);
        }

    public void Play(SoundScriptable sound, out AudioSource audioSource, float pitchModifier = 0)
        {
        Play(GetSoundInfo(sound), out audioSource, pitchModifier);
        }

    SoundInfo GetSoundInfo(SoundScriptable sound)
        {
        // AddSound does nothing for a key that is already cached, so calling it on every lookup
        // ensures the indexer below finds the key.
        AddSound(sound);

        return _soundInfoDictionary[sound.Key];
        }

    void AddSound(SoundScriptable sound)
        {
        SoundInfo info = sound.Info;

        // Files are read only when a key is first registered, and ClipSet and VariationsSet let
        // info that already carries clips skip those loads.
        if (!_soundInfoDictionary.ContainsKey(sound.Key))
            {
            info.Initialize();

            if (!info.ClipSet)
                info.SetClip(GetClip(sound.Path));

            if (!info.VariationsSet)
                {
                foreach (string variationPath in sound.VariationsPaths)
                    info.Variations.Add(GetClip(variationPath));
                info.VariationsSet = true;
                }

            _soundInfoDictionary.Add(sound.Key, info);
            }
        }

    void Play(SoundInfo sound, float pitchModifier = 0)
        {
        // Each call adds its own component, so overlapping plays of one sound do not cut each
        // other off.
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = sound.Clip;
        source.volume = sound.Volume;
        source.loop = sound.Loop;
        if (sound.ModifyPitch)
            {
            // Without ModifyPitch the AudioSource keeps its default pitch. Example: a Pitch of 1
            // with a modifier of 2.5 gives 3.5, which is clamped to 3.
            source.pitch = Mathf.Clamp(sound.Pitch + pitchModifier, MinPitch, MaxPitch);
            }
        if (sound.Mixer != null)
            {
            source.outputAudioMixerGroup = sound.Mixer;
            }
        StartCoroutine(Play(source));
        }

    /// <summary>
    /// Does the same setup as the other overload but also returns the new source, which a caller
    /// can later pass to Stop; that is the only way a looping sound ends.
    /// </summary>
    void Play(SoundInfo sound, out AudioSource audioSource, float pitchModifier = 0)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = sound.Clip;
        source.volume = sound.Volume;
        source.loop = sound.Loop;
        if (sound.ModifyPitch)
        {
            source.pitch = Mathf.Clamp(sound.Pitch + pitchModifier, MinPitch, MaxPitch);
        }
        if (sound.Mixer != null)
        {
            source.outputAudioMixerGroup = sound.Mixer;
        }
        StartCoroutine(Play(source));

        // StartCoroutine runs the coroutine up to its first yield before returning, so if the clip
        // was already loaded the source is playing by the time the caller receives it.
        audioSource = source;
    }

    AudioClip GetClip(string path)
        {
        WWW www = new WWW(_assetPath + path + FileType);
        // The clip is returned while its data may still be loading, which is why Play(AudioSource)
        // checks loadState before playing.
        AudioClip clip = www.GetAudioClip(false, false);
        clip.name = path;
        return clip;
        }

    IEnumerator Play(AudioSource source)
        {
        // Waits for the clip to finish loading, since it may not be loaded yet when the source is
        // created; a clip that fails to load, or a source stopped meanwhile, ends the wait.
        while (source != null && source.clip.loadState != AudioDataLoadState.Loaded)
            {
            if (source.clip.loadState == AudioDataLoadState.Failed)
                {
                EndSource(source);
                yield break;
                }
            yield return null;
            }
        if (source == null)
            yield break;

        source.Play();
        _audioSources.Add(source);
        if (!source.loop)
            {
            // Looping sounds are never timed out and stay until Stop is called with their source.
            // The clip plays for its length divided by the pitch.
            StartCoroutine(AudioTimeOut(source.clip.length / Mathf.Abs(source.pitch), source));
            }
        }

    /// <summary>
    /// Example: a 3-second clip at pitch -1.5 times out after 2 seconds. The null check skips a
    /// source that Stop has already destroyed.
    /// </summary>
    IEnumerator AudioTimeOut(float timeOut, AudioSource source)
    {
        yield return new WaitForSeconds(timeOut);

        if (source != null)
        {
            EndSource(source);
        }
    }

    public void Stop(AudioSource source)
        {
        EndSource(source);
        }

    /// <summary>
    /// Shared end path for Stop, the timeout and a failed load; a null or destroyed source is
    /// ignored.
    /// </summary>
    void EndSource(AudioSource source)
        {
        if (source == null)
            {
            return;
            }

        source.Stop();
        if (_audioSources.Contains(source))
            {
            _audioSources.Remove(source);
            }

        Destroy(source);
        }

    #endregion

    #region CONST
    /// <summary>
    /// Both Play overloads clamp pitch to this range.
    /// </summary>
    const float MinPitch = -3f;
    const float MaxPitch = 3f;
    #endregion
    }
