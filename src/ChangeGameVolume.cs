/*
 * Links a UI Slider to an exposed AudioMixer parameter measured in decibels. Awake reads the mixer
 * value and sets the slider to 10^(dB/40). SetVolume writes back 40·log10 of the slider value,
 * which is the inverse mapping. When asked, SetVolume first plays a random sample clip through the
 * soundMixer path.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ChangeGameVolume: MonoBehaviour
{

    [SerializeField]
    AudioMixerGroup audioMixGrp = null;
    [SerializeField]
    string parameterName = "MusicsVolume";
    [SerializeField]
    string soundMixer = "InGame/MainSFX";
    [SerializeField]
    string[] soundsPath;
    float Volume;
    void Awake()
    {
        audioMixGrp.audioMixer.GetFloat(parameterName, out Volume);
        // Example: -20 dB gives 10^(-0.5) ≈ 0.316, and 0 dB gives 1.
        GetComponent<Slider>().value = Mathf.Pow(10, Volume / 40);
    }

    public void SetVolume(bool PlaySound = false)
    {
        if (PlaySound)
        {
            // Range with int bounds excludes the maximum, so any soundsPath entry can be picked.
            // The clip is loaded, played and unloaded under one fixed key within a single call.
            Singleton<Toolbox>.Instance.Get<AudioManager>().Load("testVolumeSound", soundsPath[UnityEngine.Random.Range(0, soundsPath.Length)]);
            Singleton<Toolbox>.Instance.Get<AudioManager>().Play("testVolumeSound", Camera.main.gameObject,soundMixer, false, false, false);
            Singleton<Toolbox>.Instance.Get<AudioManager>().Unload("testVolumeSound");
        }
        // This is the inverse of Awake: a slider value of 0.316 gives about -20 dB.
        Singleton<Toolbox>.Instance.Get<AudioManager>().ChangeGameVolume(audioMixGrp, parameterName, Mathf.Log10(GetComponent<Slider>().value) * 40);
    }
}
