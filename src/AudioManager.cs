/*
 * Plays named sound clips through a fixed pool of 32 AudioSource components, which Init adds to
 * the manager's own GameObject during Awake. Clips are first registered by name with Load, which
 * reads them from Resources. Play then picks a pool slot, routes it to a mixer group looked up by
 * path in the MainMixer asset, and starts it. Each slot's AudioSourceContainer remembers the last
 * name played and the GameObject that asked for it, and Stop, StopAll and UpdatePosition select
 * slots by that stored name.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	private AudioMixer audioMixer;

	AudioSourceContainer[] audioSourcesPool = new AudioSourceContainer[32];

	Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

	// global Ambient Source is played on Play on awake
	public AudioSource AmbientSource;
	// global music Source
	public AudioSource MusicSource;

	private void Awake()
	{
		Init(gameObject);
	}

	public void ChangeGameVolume(AudioMixerGroup audioMixGrp, string parameterName, float value)
	{
		audioMixGrp.audioMixer.SetFloat(parameterName, value);
	}

	/// <summary>
	/// The first registration of a name wins, and later calls with the same name but another path
	/// are ignored. A path that loads nothing still registers the name, with a null clip.
	/// </summary>
	public void Load(string name, string path) //"SFX/name"
	{
		if (!audioClips.ContainsKey(name))
			audioClips.Add(name, Resources.Load<AudioClip>(path));
	}

	/// <summary>
	/// Only forgets the name; pool slots that already hold the clip keep it and keep playing.
	/// </summary>
	public void Unload(string name)
	{
		if (audioClips.ContainsKey(name))
			audioClips.Remove(name);
	}

	public void Stop(string name)
	{
		foreach (AudioSourceContainer audioSource in audioSourcesPool)
		{
			if (audioSource.Source != null && audioSource.name == name && audioSource.Source.isPlaying)
			{
				audioSource.Source.Stop();
			}
		}
	}

	/// <summary>
	/// With no exception every slot is stopped; otherwise slots whose stored name equals
	/// nameException keep playing.
	/// </summary>
	public void StopAll(string nameException = null)
	{
		foreach (AudioSourceContainer audioSource in audioSourcesPool)
		{
			if (audioSource.Source != null)
				if (nameException == null)
				{
					audioSource.Source.Stop();
				}
				else if (audioSource.name != nameException)
				{
					audioSource.Source.Stop();
				}
		}
	}

	public void UpdatePosition(string name)
	{
		foreach (AudioSourceContainer audioSource in audioSourcesPool)
		{
			if (audioSource.Source != null && audioSource.name == name && audioSource.Source.isPlaying)
				audioSource.Source.transform.position = audioSource.SoundingObject.transform.position;
		}
	}

	public int PoolSize
    {
        get { return audioSourcesPool.Length; }
    }

	public void Play(string name, GameObject gameObject, string audioMixerGroup = null, bool loop = false, bool isInterupt = false, bool positional = false)
	{
		// A name that was never loaded leaves targetClip null, and the chosen slot is given no
		// clip.
		AudioClip targetClip = null;
		audioClips.TryGetValue(name, out targetClip);
		foreach (AudioSourceContainer audioSource in audioSourcesPool)
		{
			// Takes the first idle source unless a busy source already has the name; that one ends
			// the search, so one name never plays twice at once.
			if (!audioSource.Source.isPlaying && !System.Array.Exists(audioSourcesPool, s => s.Source.isPlaying && s.name == name))
			{
				audioSource.name = name;
				audioSource.SoundingObject = gameObject;
				audioSource.Source.clip = targetClip;
				audioSource.Source.transform.position = gameObject.transform.position;
				// FindMatchingGroups returns every group matching the path, and the first one is
				// used.
				if(audioMixerGroup != null)
					audioSource.Source.outputAudioMixerGroup = audioMixer.FindMatchingGroups(audioMixerGroup)[0];
				else
					audioSource.Source.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Master")[0];
				audioSource.Source.loop = loop;
				audioSource.Source.Play();
				break;
			}
			else if (audioSource.name == name)
			{
				if (isInterupt)
				{
					audioSource.Source.Play();
				}
				break;
			}
		}
	}

    public void Init(GameObject managerObject)
    {
		audioMixer = Resources.Load<AudioMixer>("MainMixer");

        for (int i = 0; i < audioSourcesPool.Length; i++)
		{
			audioSourcesPool[i] = new AudioSourceContainer();
			audioSourcesPool[i].Source = managerObject.AddComponent<AudioSource>();
		} 
    }
}

public class AudioSourceContainer
{
	public GameObject SoundingObject;
	public AudioMixerGroup MixerGroup;
	public AudioSource Source;
	public string name;
}
