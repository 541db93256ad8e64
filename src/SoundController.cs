/*
 * Plays clips from a holder that survives scene loads, created on first use, with one AudioSource
 * per name. A name's clip is loaded from Resources once, when that name is first played. Volume is
 * read from PlayerPrefs, default 1, each time Play starts a clip. SetMusicLevel also adjusts
 * looped sources already playing, while SetSoundLevel only affects later plays. Neither setter
 * calls PlayerPrefs.Save.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from Resources/Sounds by name, one AudioSource per name. Looped clips count as
/// music and follow the music level; the others are effects and follow the sound level.
/// </summary>
public static class SoundController
{
    private const string SoundLevelKey = "SoundLevel";
    private const string MusicLevelKey = "MusicLevel";

    private static SoundSources sources;

    private static SoundSources Sources
    {
        get
        {
            // Unity's null rule: a holder destroyed with the rest of the world is replaced.
            if (sources == null)
            {
                var holder = new GameObject("SoundController");
                Object.DontDestroyOnLoad(holder);
                sources = holder.AddComponent<SoundSources>();
            }
            return sources;
        }
    }

    public static void Play(string name, bool loop = false)
    {
        AudioSource source = Sources.Get(name);
        if (source == null)
        {
            // If no clip exists, Resources.Load gives null. The source is still kept with a null
            // clip and reused by later calls.
            source = Sources.Add(name, Resources.Load<AudioClip>("Sounds/" + name));
        }

        // Asking again for a looped clip that is already looping leaves it running instead of
        // restarting it. A non-looped Play always restarts from the beginning, and it turns off
        // looping on that source.
        if (loop && source.loop && source.isPlaying)
        {
            return;
        }
        source.loop = loop;
        source.volume = loop ? GetMusicLevel() : GetSoundLevel();
        source.Play();
    }

    public static void Stop(string name)
    {
        AudioSource source = Sources.Get(name);
        if (source != null)
        {
            source.Stop();
        }
    }

    public static float GetSoundLevel()
    {
        return PlayerPrefs.GetFloat(SoundLevelKey, 1f);
    }

    public static void SetSoundLevel(float level)
    {
        PlayerPrefs.SetFloat(SoundLevelKey, level);
    }

    private static float GetMusicLevel()
    {
        return PlayerPrefs.GetFloat(MusicLevelKey, 1f);
    }

    public static void SetMusicLevel(float level)
    {
        PlayerPrefs.SetFloat(MusicLevelKey, level);
        // Stopped music needs no update because Play sets the current level on start.
        foreach (var source in Sources.All())
        {
            if (source.loop && source.isPlaying)
            {
                source.volume = level;
            }
        }
    }

    private class SoundSources : MonoBehaviour
    {
        private readonly Dictionary<string, AudioSource> byName = new Dictionary<string, AudioSource>();

        public AudioSource Get(string name)
        {
            AudioSource source;
            return byName.TryGetValue(name, out source) ? source : null;
        }

        public AudioSource Add(string name, AudioClip clip)
        {
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            byName[name] = source;
            return source;
        }

        public IEnumerable<AudioSource> All()
        {
            return byName.Values;
        }
    }
}
