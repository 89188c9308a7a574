/*
 * Applies the saved audio, quality, fullscreen and resolution preferences at start, using defaults
 * when none are stored.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SetSettings : MonoBehaviour
{
    public AudioMixer musicMixer;
    public AudioMixer sfxMixer;

    Resolution[] resolutions;
    void Start()
    {
        //sets the correct settings based on saved player prefs
        musicMixer.SetFloat("MusicVolume", Mathf.Log10(PlayerPrefs.GetFloat("MusicVolume", 0.75f)) * 20f);
        // Stored volumes from 0 to 1 become decibels by 20 × log10; the default 0.75 gives about
        // −2.5 dB, and 1 gives 0 dB.
        sfxMixer.SetFloat("SFXVolume", Mathf.Log10(PlayerPrefs.GetFloat("SFXVolume", 0.75f)) * 20f);

        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityLevel", 2));

        if(PlayerPrefs.GetInt("Fullscreen", 1) == 1)
        {
            Screen.fullScreen = true;
        }
        else
        {
            Screen.fullScreen = false;
        }
        resolutions = Screen.resolutions;
        // Without a saved index, the last entry of Screen.resolutions is used.
        Resolution playerResolution = resolutions[PlayerPrefs.GetInt("ResolutionIndex", resolutions.Length - 1)];
        Screen.SetResolution(playerResolution.width, playerResolution.height, Screen.fullScreen);
    }

}
