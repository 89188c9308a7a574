/*
 * Gives each listed Sound its own AudioSource on this object in Awake, routed to the sfx mixer
 * group, so Play can start any of them by name.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public class AudioManager : MonoBehaviour
{
    public AudioMixerGroup sfxMixer;
    
    public Sound[] sounds;

    void Awake()
    {
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;

            s.source.volume = s.volume;
            s.source.pitch = s.pitch;

            s.source.outputAudioMixerGroup = sfxMixer;
        }
    }

    public void Play (string name)
    {
        // Array.Find returns the first Sound with that name; an unknown name gives null and
        // nothing plays.
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if(s != null)
        {
            s.source.Play();
        }
    }
}
