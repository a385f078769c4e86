/*
 * Binds the options sliders to music and sound volume, the LeanTouch swipe threshold and the
 * quality level, and stores them through SecurePlayerPrefs. Awake sets the quality range, restores
 * the stored index, subscribes each slider, then calls LoadSettings, whose slider assignments
 * reach the audio sources and LeanTouch through those subscriptions.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Lean.Touch;

public class Options : MonoBehaviour
{
    [Header("General")]
    public LeanTouch leanTouch;

    [Header("Music")]
    public Slider musicVolumeSlider;
    public AudioSource musicSource;

    [Header("Sound")]
    public Slider soundVolumeSlider;
    public AudioSource soundSource;

    [Header("Quality")]
    public Slider qualitySlider;
    public TextMeshProUGUI qualityNameText;

    [Header("Swipe")]
    public Slider swipeThresholdSlider;
    public TextMeshProUGUI swipeThresholdText;

    private string[] qualityLevels;
    private int qualityLevel;


    private void Awake()
    {
        // Get all qualilty levels
        qualityLevels = QualitySettings.names;

        // The range runs from 0 to one less than the number of names, so 6 names give 0 to 5 and
        // the cast slider value below stays a valid index into qualityLevels.
        qualitySlider.maxValue = qualityLevels.Length - 1;
        qualitySlider.minValue = 0;

        // Check if there is a stored value (incase it's changed)
        qualityLevel = SecPlayerPrefs.SecurePlayerPrefs.GetInt("QualityLevel", -1);
        // -1 means nothing was stored, since valid indexes start at 0.
        if (qualityLevel == -1)
        {
            // Load the current value
            qualityLevel = QualitySettings.GetQualityLevel();
        }

        // Update slider
        qualitySlider.value = qualityLevel;

        // Listens to the slider change (Volume)
        soundVolumeSlider.OnValueChangedAsObservable().Subscribe(_ => { soundSource.volume = soundVolumeSlider.value; });
        musicVolumeSlider.OnValueChangedAsObservable().Subscribe(_ => { musicSource.volume = musicVolumeSlider.value; });
        swipeThresholdSlider.OnValueChangedAsObservable().Subscribe(_ => { leanTouch.SwipeThreshold = swipeThresholdSlider.value; swipeThresholdText.text = swipeThresholdSlider.value.ToString(); });

        // Listen to graphical changes
        qualitySlider.OnValueChangedAsObservable().Subscribe(_ => {
            qualityLevel = (int)qualitySlider.value;
            qualityNameText.text = qualityLevels[qualityLevel].ToUpper();
        });

        // Load data
        LoadSettings();
    }

    void Start()
    {

    }

    #region MENU METHODS
    // Will load the settings stored and check
    private void LoadSettings()
    {
        // Check settins
        float sound = SecPlayerPrefs.SecurePlayerPrefs.GetFloat("SoundVolume", -1);
        // Volumes lie between 0 and 1, so -1 means nothing was stored, and the source keeps its
        // current volume.
        if(sound == -1)
        {
            sound = soundSource.volume;
        }

        float music = SecPlayerPrefs.SecurePlayerPrefs.GetFloat("MusicVolume", -1);
        if(music == -1)
        {
            music = musicSource.volume;
        }

        // 40 is used when no threshold is stored.
        swipeThresholdSlider.value = SecPlayerPrefs.SecurePlayerPrefs.GetFloat("SwipeThreshold", 40);

        // Apply settings
        soundVolumeSlider.value = sound;
        musicVolumeSlider.value = music;
    }

    // Will save the currently selected settings
    public void SaveSettings()
    {
        // Save
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("SoundVolume", soundSource.volume);
        // The AudioSource volumes and LeanTouch threshold are saved rather than the slider values,
        // because the subscriptions keep them equal.
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("MusicVolume", musicSource.volume);
        SecPlayerPrefs.SecurePlayerPrefs.SetInt("QualityLevel", qualityLevel);
        SecPlayerPrefs.SecurePlayerPrefs.SetFloat("SwipeThreshold", leanTouch.SwipeThreshold);

        // Moving the quality slider changes only the label; the level takes effect just below,
        // after the values are written.
        SecPlayerPrefs.SecurePlayerPrefs.Save();

        // Apply setting
        QualitySettings.SetQualityLevel(qualityLevel);
    }
    #endregion
}
