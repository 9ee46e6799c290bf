// Stand-in for the Unity engine's audio: clips read from silent WAV placeholders (name and length), and
// sources that play them by time. Nothing is heard. Not the engine's code.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int samples => (int)(length * frequency);
        public int channels { get; private set; } = 1;

        /// <summary>
        /// Unity's AudioClip.Create takes a sample count, channel count, frequency and stream flag;
        /// this one takes a length in seconds and keeps the default frequency of 44100 and one
        /// channel.
        /// </summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };

        /// <summary>Reads the length from a PCM WAV's header.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name, length = 1 };
            if (data.Length < 44) return clip;
            int channels = BitConverter.ToInt16(data, 22), rate = BitConverter.ToInt32(data, 24), bits = BitConverter.ToInt16(data, 34);
            int pos = 12, dataBytes = 0;
            while (pos + 8 <= data.Length)
            {
                int size = BitConverter.ToInt32(data, pos + 4);
                if (data[pos] == 'd' && data[pos + 1] == 'a' && data[pos + 2] == 't' && data[pos + 3] == 'a') { dataBytes = size; break; }
                pos += 8 + size;
            }
            if (rate > 0 && channels > 0 && bits > 0)
            {
                clip.frequency = rate; clip.channels = channels;
                clip.length = dataBytes / (float)(rate * channels * bits / 8);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float played;
        bool playing, paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get => played; set => played = value; }
        public bool isPlaying => playing && !paused;

        public void Play() { played = 0; playing = clip != null; paused = false; }
        /// <summary>
        /// The delay is ignored here and playback starts at once, unlike Unity, which holds back
        /// the start by that many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        /// <summary>For the host: the last clip played as a one-shot, and how many were.</summary>
        public AudioClip lastOneShot { get; private set; }
        public int oneShots { get; private set; }
        public void PlayOneShot(AudioClip c) { lastOneShot = c; oneShots++; }
        /// <summary>
        /// The volume scale is dropped here, unlike Unity, which plays the one-shot at volume times
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
        public void Stop() { playing = false; paused = false; played = 0; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineUpdate()
        {
            if (!isPlaying) return;
            played += Time.deltaTime;
            if (played < clip.length) return;
            if (loop) played = clip.length > 0 ? played % clip.length : 0;
            else { playing = false; played = 0; }
        }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
