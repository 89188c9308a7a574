using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;

/// <summary>
/// Settings menu: fills the UI from saved values and saves and applies each change.
/// </summary>
public class Settings : MonoBehaviour
{
    public AudioMixer musicMixer;
    public AudioMixer sfxMixer;

    public Slider musicSlider;
    public Slider sfxSlider;

    public Toggle fullscreenToggle;

    public TMP_Dropdown graphicsDropdown;
    public TMP_Dropdown resolutionDropdown;

    Resolution[] resolutions;
    void Start()
    {
        //gets the correct applicable resolution options
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        List<string> resolutionList = new List<string>();

        //gets music slider value
        float musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.75f);
        musicSlider.value = musicVolume;
        //gets sfx slider value
        float sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 0.75f);
        sfxSlider.value = sfxVolume;
        //checks if fullscreen is on or off
        if(PlayerPrefs.GetInt("Fullscreen", 1) == 1)
        {
            fullscreenToggle.isOn = true;
        }
        else
        {
            fullscreenToggle.isOn = false;
        }
        //gets graphics in UI
        graphicsDropdown.value = PlayerPrefs.GetInt("QualityLevel", 2);

        for (int i = 0; i < resolutions.Length; i++)
        {
            //adds resolutions to a list so the player can choose
            string option = resolutions[i].width + " x " + resolutions[i].height;
            resolutionList.Add(option);
        }
        resolutionDropdown.AddOptions(resolutionList);
        // resolutionList.Count is one past the last option; the dropdown keeps its value within
        // the options it has.
        resolutionDropdown.value = PlayerPrefs.GetInt("ResolutionIndex", resolutionList.Count);
        resolutionDropdown.RefreshShownValue();
    }
    #region Sets changeable settings
    /// <summary>
    /// Volumes are stored as linear slider values and turned into decibels only for the mixer.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        //sets the music volume and player prefs
        PlayerPrefs.SetFloat("MusicVolume", volume);
        musicMixer.SetFloat("MusicVolume", Mathf.Log10(volume) * 20f);
    }
    public void SetSFXVolume(float volume)
    {
        //sets the sfx volume and player prefs
        PlayerPrefs.SetFloat("SFXVolume", volume);
        sfxMixer.SetFloat("SFXVolume", Mathf.Log10(volume) * 20f);
    }
    public void SetQuality(int index)
    {
        //sets the graphical quality
        FindObjectOfType<AudioManager>().Play("Click");
        PlayerPrefs.SetInt("QualityLevel", index);
        QualitySettings.SetQualityLevel(index);
    }
    public void SetFullScreen(bool isFullscreen)
    {
        //sets fullscreen on or off from UI
        if (isFullscreen)
        {
            PlayerPrefs.SetInt("Fullscreen", 1);
        }   
        else
        {
            PlayerPrefs.SetInt("Fullscreen", 0);
        }
        FindObjectOfType<AudioManager>().Play("Click");
        Screen.fullScreen = isFullscreen;
    }
    public void SetResolution(int index)
    {
        //sets the aspect ratio from UI
        FindObjectOfType<AudioManager>().Play("Click");
        // The index matches the Screen.resolutions order because the dropdown was filled in that
        // same order.
        Resolution resolution = resolutions[index];
        PlayerPrefs.SetInt("ResolutionIndex", index);
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
    #endregion
}
