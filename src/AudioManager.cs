using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioMixer sfx;
    [SerializeField]
    private Slider SFXSlider;
    [SerializeField]
    private Slider MusicSlider;
    [SerializeField]
    private Toggle musicToggle;
    [SerializeField]
    private Toggle sfxToggle;

    /// <summary>
    /// Gets the previous volume settings for both music and sfx and applies them to sliders
    /// </summary>
    public void SetVolumeSliders()
    {
        // The key is also the exposed mixer parameter name, and both must match the mixer asset.
        // -20 is used when nothing was saved.
        float volume = PlayerPrefs.GetFloat("SFXVolume", -20);
        SFXSlider.value = volume;
        // Applies the saved level to the mixer directly, so the sound matches even if setting the
        // slider raises no change event.
        sfx.SetFloat("SFXVolume", volume);

        volume = PlayerPrefs.GetFloat("MusicVolume", -10f);
        MusicSlider.value = volume;
        sfx.SetFloat("MusicVolume", volume);
    }

    /// <summary>
    /// Gets the previous volume settings for both music and sfx and applies them to toggles
    /// </summary>
    public void SetVolumeToggles()
    {
        float volume = PlayerPrefs.GetFloat("SFXVolume", -20f);
        // Any saved level above -80 shows the toggle on. -80 or lower shows it off.
        sfxToggle.isOn = volume > -80f;
        sfx.SetFloat("SFXVolume", volume);

        volume = PlayerPrefs.GetFloat("MusicVolume", -20);
        musicToggle.isOn = volume > -80f;
        sfx.SetFloat("MusicVolume", volume);
    }

    /// <summary>
    /// Sets volume of sfx
    /// </summary>
    /// <param name="volume">volume</param>
    public void SetSFXVolume(float volume)
    {
        sfx.SetFloat("SFXVolume", volume);
        // Stored under the same key that the slider and toggle setup read back.
        PlayerPrefs.SetFloat("SFXVolume", volume);
    }

    /// <summary>
    /// Sets volume of music
    /// </summary>
    /// <param name="volume">volume</param>
    public void SetMusicVolume(float volume)
    {
        sfx.SetFloat("MusicVolume", volume);
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }

    /// <summary>
    /// Mutes sfx or unmutes
    /// </summary>
    public void MuteSFX(bool mute)
    {
        float volume = mute ? 0 : -80;
        sfx.SetFloat("SFXVolume", volume);
        PlayerPrefs.SetFloat("SFXVolume", volume);
    }

    /// <summary>
    /// Mutes music or unmutes
    /// </summary>
    public void MuteMusic(bool mute)
    {
        float volume = mute ? 0 : -80;
        sfx.SetFloat("MusicVolume", volume);
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }
}
