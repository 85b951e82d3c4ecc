/*
 * Plays note sounds by name. The static play raises onPlayRequested, and playKey plays the
 * matching clip from _audioClips once through audioSource, logging names it does not know.
 * OnDestroy removes playKey from the static event.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundKeyManager : MonoBehaviour
{
    public delegate void KeyPlayRequest(string _note);
    static public event KeyPlayRequest onPlayRequested;

    public List<AudioClip> sounds;
    public AudioSource audioObjectPrefab;
    public AudioSource audioSource;

    Dictionary<string, AudioSource> _audioSources;
    Dictionary<string, AudioClip> _audioClips;

    void Start()
    {
    }

    static public void play(string _note)
    {
        // With no subscribers, the request is dropped.
        if (onPlayRequested != null)
        {
            onPlayRequested(_note);
        }
    }

    public void playKey(string _note)
    {
        if (_audioClips.ContainsKey(_note))
        {
            audioSource.PlayOneShot(_audioClips[_note]);
        }
        else
        {
            Debug.Log(_note + " does not exist");
        }
    }

    void OnDestroy()
    {
        // The event is static, so a destroyed instance has to remove its handler here.
        onPlayRequested -= playKey;
    }
}
