using UnityEngine;

namespace UI
{
    /// <summary>
    /// One channel of the AudioManager (music, effects or voice) over an AudioSource. The music
    /// channel plays one looping clip at a time; the others play clips over each other, except
    /// PlayWithStopLastOne, which first stops the clip it started before. The effect channel stays
    /// silent while AudioManager.EffectAudio is off. A path is loaded from Resources.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        public AudioSource source;
        public bool isMusic;

        public AudioSource Source
        {
            get
            {
                if (source == null)
                {
                    source = GetComponent<AudioSource>();
                    if (source == null)
                        source = gameObject.AddComponent<AudioSource>();
                }
                return source;
            }
        }

        public float Vol
        {
            get => Source.volume;
            set => Source.volume = value;
        }

        private bool Muted
        {
            get
            {
                var manager = AudioManager.Ins;
                return manager != null && manager.SfxPlayer == this && !manager.EffectAudio;
            }
        }

        public void Play(AudioClip clip)
        {
            if (clip == null || Muted)
                return;
            if (isMusic)
            {
                Source.clip = clip;
                Source.loop = true;
                Source.Play();
            }
            else
            {
                Source.PlayOneShot(clip);
            }
        }

        public void Play(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            Play(Resources.Load<AudioClip>(path));
        }

        public void PlayWithStopLastOne(AudioClip clip)
        {
            if (clip == null || Muted)
                return;
            Source.Stop();
            Source.clip = clip;
            Source.loop = false;
            Source.Play();
        }
    }
}
