using System.Collections.Generic;
using UnityEngine;

namespace EduUtils.Sound
{
    /// <summary>
    /// A clip registered with the SoundManager under a group ("SFX", "VOICE").
    /// </summary>
    public class SoundClip
    {
        private readonly AudioClip clip;

        public SoundClip(AudioClip clip)
        {
            this.clip = clip;
        }

        public AudioClip getAudioClip
        {
            get { return clip; }
        }

        public string group { get; internal set; }
    }

    /// <summary>
    /// One playback of a SoundClip.
    /// </summary>
    public class AudibleSound
    {
        private readonly AudioSource source;
        private bool stopped;

        internal AudibleSound(AudioSource source)
        {
            this.source = source;
            stopped = source == null;
        }

        /// <summary>
        /// False once the clip has played out or was stopped.
        /// </summary>
        public bool isPlaying
        {
            get { return !stopped && source != null && source.isPlaying; }
        }

        public void Stop()
        {
            if (isPlaying)
            {
                source.Stop();
            }
            stopped = true;
        }
    }

    /// <summary>
    /// Plays the scene's sounds; one per scene, on its own GameObject.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance;
        private static readonly List<SoundClip> editorSounds = new List<SoundClip>();

        private readonly List<SoundClip> sounds = new List<SoundClip>();
        private readonly Dictionary<AudioSource, AudibleSound> sources = new Dictionary<AudioSource, AudibleSound>();

        /// <summary>
        /// The project's sounds as the editor lists them; kept across resets.
        /// </summary>
        public static List<SoundClip> EditorGetSounds
        {
            get { return editorSounds; }
        }

        /// <summary>
        /// Destroys the current SoundManager with its sounds and registrations.
        /// </summary>
        public static void reset()
        {
            if (instance != null)
            {
                foreach (AudibleSound sound in instance.sources.Values)
                {
                    sound.Stop();
                }
                instance.sources.Clear();
                instance.sounds.Clear();
                Destroy(instance.gameObject);
            }
            instance = null;
        }

        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
            return instance;
        }

        public SoundClip addSound(AudioClip clip, string group)
        {
            SoundClip sound = new SoundClip(clip);
            sound.group = group;
            sounds.Add(sound);
            return sound;
        }

        /// <summary>
        /// Plays the sound on an AudioSource of its own; a sound without a clip is over at once.
        /// </summary>
        public AudibleSound Play(SoundClip sound)
        {
            if (sound == null || sound.getAudioClip == null)
            {
                return new AudibleSound(null);
            }
            AudioSource source = freeSource();
            source.clip = sound.getAudioClip;
            source.Play();
            AudibleSound audible = new AudibleSound(source);
            sources[source] = audible;
            return audible;
        }

        private AudioSource freeSource()
        {
            foreach (KeyValuePair<AudioSource, AudibleSound> pair in sources)
            {
                if (!pair.Key.isPlaying)
                {
                    pair.Value.Stop();
                    return pair.Key;
                }
            }
            return gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Checks that a clip has the format of the sound list.
    /// </summary>
    public class FormatValidator
    {
        public int frequency = 44100;
        private AudioClip clip;

        public void setAudioClip(AudioClip clip)
        {
            this.clip = clip;
        }

        public bool isFormatValid()
        {
            return clip != null && clip.frequency == frequency;
        }
    }
}
