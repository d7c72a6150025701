// Stand-in for the Unity engine: audio as a device. A source plays until stopped or, unless it loops,
// until its clip has played through; a mixer keeps its groups and values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>The WAV header gives the length: data bytes over bytes per second.</summary>
        internal AudioClip(string name, byte[] wav)
        {
            this.name = name;
            int byteRate = BitConverter.ToInt32(wav, 28);
            for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
                if (System.Text.Encoding.ASCII.GetString(wav, i, 4) == "data") length = (float)BitConverter.ToInt32(wav, i + 4) / byteRate;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float time;
        bool playing;

        public bool isPlaying => playing && clip != null && (loop || time < clip.length);

        public void Play()
        {
            playing = clip != null;
            time = 0;
        }

        public void Stop() => playing = false;

        internal void Advance(float dt)
        {
            if (playing) time += dt;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
        internal string path;
    }

    public class AudioMixer : Object
    {
        AudioMixerGroup[] groups;
        Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>One group path a line, as Master/InGame/MainSFX.</summary>
        internal AudioMixer(string name, string[] paths)
        {
            this.name = name;
            groups = paths.Where(p => p.Trim() != "").Select(p => new AudioMixerGroup { name = p.Split('/').Last(), path = p.Trim(), audioMixer = this }).ToArray();
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.Where(g => g.path == subPath || g.path.EndsWith("/" + subPath)).ToArray();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
