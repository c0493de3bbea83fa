/*
 * Plays background music and sound effects by sound ID, reading an XML list that maps IDs to
 * resource paths. Clips marked for preloading load at once. The rest load on first PlayBGM or
 * PlaySFX and are stamped with the unscaled time of each use. Every 2.5 seconds
 * UnloadRarelyUsedSFX renews stamps for clips still playing and unloads lazily loaded clips idle
 * for over five seconds, keeping their path so the next play reloads them. Music runs on two
 * sources that swap roles for cross-fades, effects run on a pool of added sources, and mixer
 * volumes persist through PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Seconds since a lazily loaded clip was last played or seen playing before it may be
    /// unloaded.
    /// </summary>
    private const float UNLOAD_TIME_THRESHOLD = 5.0f;

    private static AudioManager sInstance;

    [SerializeField]
    protected AudioSource bgmAudioSource;

    [SerializeField]
    protected AudioSource bgmAudioSourceSwap;

    [SerializeField]
    protected float crossFadeTime;

    [SerializeField]
    protected AudioMixer audioMixer;

    [SerializeField]
    protected AudioMixerGroup bgmGroup, sfxGroup;

    private string filePath = "Sounds/SoundList";

    /// <summary>
    /// ID to resource path, only for sounds not preloaded; an ID being here is what makes it
    /// reloadable and eligible for unloading.
    /// </summary>
    protected Dictionary<string, string> audioClipPaths = new Dictionary<string, string>();

    /// <summary>
    /// ID to clip for every listed sound; a null value is a placeholder meaning not loaded yet, so
    /// ContainsKey still recognizes the ID.
    /// </summary>
    protected Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Lets the unload pass map a source's clip back to its ID.
    /// </summary>
    protected Dictionary<AudioClip, string> reversedAudioClips = new Dictionary<AudioClip, string>();

    /// <summary>
    /// ID to last unscaled time of use; only sounds in audioClipPaths get entries, so preloaded
    /// clips are never unloaded.
    /// </summary>
    protected Dictionary<string, float> audioClipReferences = new Dictionary<string, float>();

    protected List<AudioSource> sfxAudioSources = new List<AudioSource>();

    /// <summary>
    /// Returns the instance set in Awake or, if none, the first AudioManager found among loaded
    /// objects.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (sInstance != null)
            {
                return sInstance;
            }

            sInstance = FindObjectOfType<AudioManager>();

            return sInstance;
        }
    }

    /// <summary>
    /// Reads the sound list through ResourceManager first and falls back to Resources.Load; returns
    /// false when neither yields text or when parsing fails.
    /// </summary>
    public bool LoadXml()
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath, true);

        if (content == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(filePath);
            if (asset != null)
            {
                return Load(asset.text);
            }
        }
        else
        {
            return Load(content);
        }

        return false;
    }

    /// <summary>
    /// Registers each listed sound; any exception, such as an entry with no ID attribute, makes it
    /// return false with the entries read so far kept.
    /// </summary>
    public bool Load(string content)
    {
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(content);

            // Only audioClips is cleared here; paths, reverse entries and time stamps from an
            // earlier load remain.
            audioClips.Clear();

            // Each child of the document's last node is one sound entry.
            foreach (XmlNode node in xmlDoc.LastChild.ChildNodes)
            {
                string id = node.Attributes["ID"].Value;

                string path = null;

                // The path comes from a Path attribute, else from the last child element named
                // Path.
                if (node.Attributes["Path"] != null)
                {
                    path = node.Attributes["Path"].Value;
                }
                else
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name == "Path")
                        {
                            path = childNode.InnerText;
                        }
                    }
                }

                // Entries with no path are skipped entirely.
                if (!string.IsNullOrEmpty(path))
                {
                    // Preload matches true in any letter case, for example "True".
                    if (node.Attributes["Preload"] != null && node.Attributes["Preload"].Value.ToLower() == "true")
                    {
                        AudioClip clip = MonoSingleton<ResourceManager>.instance.GetAsset<AudioClip>(path, true, false);
                        audioClips[id] = clip;
                        reversedAudioClips[clip] = id;
                    }
                    else
                    {
                        audioClipPaths[id] = path;
                        audioClips[id] = null;
                    }
                }
            }

            Debug.Log("All sounds loaded.");
            Debug.Log("Total sounds: " + audioClips.Count + ". Preloaded: " + reversedAudioClips.Count + ".");

            return true;
        }
        catch
        {
            return false;
        }
    }

    public void PlayBGM(string sound, float volume = 1, bool isLoop = true, bool crossFade = false)
    {
        // Stops any running fade, and also any pending delayed volume save, before the new track
        // starts.
        StopAllCoroutines();

        // Unknown IDs are ignored without any message.
        if (audioClips.ContainsKey(sound))
        {
            AudioClip clip = null;

            // Null means a lazily loaded sound not in memory yet: load it now and start its idle
            // timer.
            if (audioClips[sound] == null)
            {
                clip = MonoSingleton<ResourceManager>.instance.GetAsset<AudioClip>(audioClipPaths[sound], true, false);
                audioClips[sound] = clip;
                reversedAudioClips[clip] = sound;

                audioClipReferences[sound] = Time.unscaledTime;
            }
            else
            {
                clip = audioClips[sound];

                // Preloaded clips have no path and are never timed.
                if (audioClipPaths.ContainsKey(sound))
                {
                    audioClipReferences[sound] = Time.unscaledTime;
                }
            }

            // The current source fades to zero and pauses while the other source, now primary,
            // restarts with the new clip and fades from its current volume up to the requested one
            // over crossFadeTime.
            if (crossFade)
            {
                StartCoroutine(CrossFadeVolume(this.bgmAudioSource, 0, crossFadeTime));

                SwapBgmAudioSources();

                bgmAudioSource.Stop();

                bgmAudioSource.clip = clip;
                bgmAudioSource.Play();
                bgmAudioSource.loop = isLoop;

                StartCoroutine(CrossFadeVolume(this.bgmAudioSource, volume, crossFadeTime));
            }
            else
            {
                // Without a fade only the primary source changes; the swap source keeps whatever
                // it was doing.
                bgmAudioSource.Stop();

                bgmAudioSource.clip = clip;
                bgmAudioSource.volume = volume;
                bgmAudioSource.Play();
                bgmAudioSource.loop = isLoop;
            }
        }
    }

    public void StopBGM()
    {
        StopAllCoroutines();

        bgmAudioSource.Stop();
        bgmAudioSourceSwap.Stop();
    }

    private void SwapBgmAudioSources()
    {
        AudioSource temp = bgmAudioSource;
        bgmAudioSource = bgmAudioSourceSwap;
        bgmAudioSourceSwap = temp;
    }

    public float BGMVolume
    {
        get
        {
            float for_return;
            // Reads the mixer's exposed parameter in decibels; -80 is returned when the parameter
            // cannot be read.
            return audioMixer.GetFloat("BGMVolume", out for_return) ? for_return : -80.0f;
        }
        set
        {
            audioMixer.SetFloat("BGMVolume", value);

            SaveVolumeSettings();
        }
    }

    public float SFXVolume
    {
        get
        {
            float for_return;
            return audioMixer.GetFloat("SFXVolume", out for_return) ? for_return : -80.0f;
        }
        set
        {
            audioMixer.SetFloat("SFXVolume", value);

            SaveVolumeSettings();
        }
    }

    /// <summary>
    /// Applies saved mixer volumes at startup; a music volume of -80 stops the music.
    /// </summary>
    private void LoadVolumeSettings()
    {
        if (PlayerPrefs.HasKey("BGMVolume"))
        {
            audioMixer.SetFloat("BGMVolume", PlayerPrefs.GetFloat("BGMVolume"));
        }

        if (PlayerPrefs.HasKey("SFXVolume"))
        {
            audioMixer.SetFloat("SFXVolume", PlayerPrefs.GetFloat("SFXVolume"));
        }

        if (BGMVolume == -80.0f)
        {
            StopBGM();
        }
    }

    private void SaveVolumeSettings()
    {
        StartCoroutine(DelayedSaveVolumeSettings());
    }

    /// <summary>
    /// Waits one frame, then reads both values back from the mixer rather than using the value just
    /// passed, and writes both keys together.
    /// </summary>
    private IEnumerator DelayedSaveVolumeSettings()
    {
        yield return null;

        PlayerPrefs.SetFloat("BGMVolume", BGMVolume);
        PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
    }

    private IEnumerator CrossFadeVolume(AudioSource audioSource, float targetVolume, float duration)
    {
        // Volume units per second, so a full 0-to-1 fade takes duration seconds; with duration 2
        // at 30 fps each frame moves about 0.017, about 60 frames in all.
        float volumeRate = 1.0f / duration;

        while (true)
        {
            float lastFrameVolume = audioSource.volume;
            // Unscaled time keeps the fade running while Time.timeScale is 0.
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, targetVolume, volumeRate * Time.unscaledDeltaTime);

            // The loop ends once a step no longer changes the volume, that is, when the target has
            // been reached.
            if (Mathf.Approximately(audioSource.volume, lastFrameVolume))
            {
                break;
            }

            yield return null;
        }

        // A source faded out is paused rather than stopped.
        if (targetVolume == 0.0f)
        {
            audioSource.Pause();
        }

        yield break;
    }

    /// <summary>
    /// Returns the source playing the clip so the caller can stop it later, or null for an unknown
    /// ID.
    /// </summary>
    public AudioSource PlaySFX(string sound, float volume = 1, bool isLoop = false)
    {
        if (audioClips.ContainsKey(sound))
        {
            AudioClip clip = null;

            // Loads and time-stamps lazily in the same way as PlayBGM.
            if (audioClips[sound] == null)
            {
                clip = MonoSingleton<ResourceManager>.instance.GetAsset<AudioClip>(audioClipPaths[sound], true, false);
                audioClips[sound] = clip;
                reversedAudioClips[clip] = sound;

                audioClipReferences[sound] = Time.unscaledTime;
            }
            else
            {
                clip = audioClips[sound];

                if (audioClipPaths.ContainsKey(sound))
                {
                    audioClipReferences[sound] = Time.unscaledTime;
                }
            }

            AudioSource source = GetFirstIdleAudioSource();

            // The effects mixer group is set on every play, since the source may have just been
            // added.
            source.outputAudioMixerGroup = sfxGroup;

            source.clip = clip;
            source.volume = volume;
            source.Play();
            source.loop = isLoop;

            return source;
        }
        return null;
    }

    /// <summary>
    /// Stops the source; if it belongs to the pool it is also removed and its component destroyed,
    /// so it is never handed out again.
    /// </summary>
    public void StopSFX(AudioSource audioSource)
    {
        audioSource.Stop();

        if (sfxAudioSources.Contains(audioSource))
        {
            sfxAudioSources.Remove(audioSource);

            Destroy(audioSource);
        }
    }

    /// <summary>
    /// Stops every pooled source but keeps them all for reuse.
    /// </summary>
    public void StopAllSFX()
    {
        foreach (AudioSource source in sfxAudioSources)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Runs on the repeating timer from Start. The first pass renews the stamp of any sound still
    /// playing on a pooled or music source, so a looping track stays loaded; a music source paused
    /// after a fade-out is not playing and gets no renewal.
    /// </summary>
    public void UnloadRarelyUsedSFX()
    {
        List<AudioSource> allSources = new List<AudioSource>(sfxAudioSources);

        if (bgmAudioSource.clip != null)
        {
            allSources.Add(bgmAudioSource);
        }
        if (bgmAudioSourceSwap.clip != null)
        {
            allSources.Add(bgmAudioSourceSwap);
        }

        foreach (AudioSource source in allSources)
        {
            if (source.clip == null)
            {
                continue;
            }
            else if (reversedAudioClips.ContainsKey(source.clip))
            {
                string sound = reversedAudioClips[source.clip];

                if (audioClipPaths.ContainsKey(sound))
                {
                    if (source.isPlaying)
                    {
                        audioClipReferences[sound] = Time.unscaledTime;
                    }
                }
            }
        }

        // Second pass: with a check at time 16 and a last use at 10, 16 - 10 = 6 exceeds 5, so
        // that sound is unloaded.
        List<string> soundsToUnload = new List<string>();

        foreach (KeyValuePair<string, float> kv in audioClipReferences)
        {
            if (Time.unscaledTime - kv.Value > UNLOAD_TIME_THRESHOLD)
            {
                if (!soundsToUnload.Contains(kv.Key)) soundsToUnload.Add(kv.Key);
            }
        }

        foreach (string sound in soundsToUnload)
        {
            // The ID stays in audioClips and audioClipPaths, so a later play reloads it from its
            // path.
            AudioClip clip = audioClips[sound];

            // Make sure no clip is using this before unloading it
            foreach (AudioSource source in allSources)
            {
                if (source.clip == clip)
                {
                    source.clip = null;
                }
            }

            audioClips[sound] = null;
            reversedAudioClips.Remove(clip);
            audioClipReferences.Remove(sound);

            // Frees the sample data and then the asset itself.
            clip.UnloadAudioData();
            Resources.UnloadAsset(clip);
            clip = null;
        }
    }

    /// <summary>
    /// Returns the first pooled source not playing, skipping destroyed entries; when all are busy a
    /// new AudioSource is added to this GameObject and pooled.
    /// </summary>
    private AudioSource GetFirstIdleAudioSource()
    {
        foreach (AudioSource source in sfxAudioSources)
        {
            if (source == null)
            {
                continue;
            }
            else if (!source.isPlaying)
            {
                return source;
            }
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();

        sfxAudioSources.Add(newSource);

        return newSource;
    }

    /// <summary>
    /// The first instance persists across scene loads; later copies destroy their whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (sInstance == null || sInstance == this)
        {
            sInstance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        LoadVolumeSettings();

        // Starts the unload pass one second after Start, then repeats it every 2.5 seconds.
        InvokeRepeating("UnloadRarelyUsedSFX", 1.0f, 2.5f);
    }

    private void Update()
    {
    }
}
