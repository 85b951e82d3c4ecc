// Stand-in for the SoundManager audio library (Sound Manager Pro). Not the real library: a small
// plain replacement with the members the game calls. There is no audio device: playing a sound
// effect writes the log line "SFX: <clip name>" when it would start, and nothing is returned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum SoundDuckingSetting { DoNotDuck, OnlyDuckMusic, OnlyDuckSFX, DuckAll }

public class SoundManager : MonoBehaviour
{
    public delegate void SongCallBack();

    static SoundManager instance;

    public bool offTheSFX;

    // Frame on which each capped id last played: a capped id sounds at most once a frame.
    readonly Dictionary<string, int> cappedFrames = new Dictionary<string, int>();

    public static SoundManager Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<SoundManager>();
            if (instance == null)
            {
                instance = EngineHost.Hidden<SoundManager>("SoundManager");
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        if (transform.parent == null) DontDestroyOnLoad(gameObject);
    }

    // Volume and pitch (float.MaxValue meaning "the default"), location and ducking have nothing to
    // act on without audio. A delay holds the sound back on scaled time; the end callback of a
    // non-looping sound runs on the frame after it starts, as the clips here have no length.
    public static AudioSource PlaySFX(string clipName, bool loop, float delay, float volume, float pitch, Vector3 location,
        SongCallBack callback, SoundDuckingSetting duckingSetting, float duckVolume, float unduckDuration)
    {
        SoundManager manager = Instance;
        if (manager.offTheSFX || !Resolve(clipName)) return null;
        if (delay <= 0f) Played(clipName);
        if (delay > 0f || (callback != null && !loop)) manager.StartCoroutine(manager.PlayLater(clipName, delay, loop ? null : callback));
        return null;
    }

    public static AudioSource PlayCappedSFX(string clipName, string cappedID, float volume, float pitch, Vector3 location)
    {
        SoundManager manager = Instance;
        if (manager.offTheSFX || !Resolve(clipName)) return null;
        if (!string.IsNullOrEmpty(cappedID))
        {
            int frame;
            if (manager.cappedFrames.TryGetValue(cappedID, out frame) && frame == Time.frameCount) return null;
            manager.cappedFrames[cappedID] = Time.frameCount;
        }
        Played(clipName);
        return null;
    }

    // Clips are grouped by name: the group is the name up to its last '_'.
    public string GetGroupName(string clipName)
    {
        if (string.IsNullOrEmpty(clipName)) return string.Empty;
        int cut = clipName.LastIndexOf('_');
        return cut > 0 ? clipName.Substring(0, cut) : clipName;
    }

    static bool Resolve(string clipName)
    {
        if (!string.IsNullOrEmpty(clipName)) return true;
        Debug.LogWarning("SoundManager: no SFX clip name given.");
        return false;
    }

    static void Played(string clipName) { Debug.Log("SFX: " + clipName); }

    IEnumerator PlayLater(string clipName, float delay, SongCallBack callback)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
            Played(clipName);
        }
        if (callback == null) yield break;
        yield return null;
        callback();
    }
}
