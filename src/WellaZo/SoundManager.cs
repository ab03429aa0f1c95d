using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// Plays the sound effects unless muted, and the music unless it is off; both switches are kept
    /// in PlayerPrefs.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        private const string MUTE = "MUTE";
        private const string MUSIC_OFF = "MUSIC_OFF";

        public AudioSource bgmSource;
        public AudioSource sfxSource;

        [Header("Audio clips")]
        public AudioClip button;
        public AudioClip jump;
        public AudioClip rebound;
        public AudioClip coin;
        public AudioClip shield;
        public AudioClip kill;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Music starts only at Start. Toggling it later is handled by ToggleMusic.
            if (!IsMusicOff())
                bgmSource.Play();
        }

        /// <summary>Plays the clip once; an interrupting sound first stops the effect playing.</summary>
        public void PlaySound(AudioClip clip, bool interrupt = false)
        {
            // A muted sound is dropped, not queued. Music has its own switch.
            if (IsMuted())
                return;
            // PlayOneShot sounds overlap, so Stop cuts every effect playing on sfxSource before
            // the new one.
            if (interrupt)
                sfxSource.Stop();
            sfxSource.PlayOneShot(clip);
        }

        public bool IsMuted()
        {
            // Only a stored 1 means muted; any other value counts as sound on.
            return PlayerPrefs.GetInt(MUTE, 0) == 1;
        }

        public void ToggleMute()
        {
            PlayerPrefs.SetInt(MUTE, IsMuted() ? 0 : 1);
            PlayerPrefs.Save();
        }

        public bool IsMusicOff()
        {
            return PlayerPrefs.GetInt(MUSIC_OFF, 0) == 1;
        }

        public void ToggleMusic()
        {
            PlayerPrefs.SetInt(MUSIC_OFF, IsMusicOff() ? 0 : 1);
            PlayerPrefs.Save();
            // The switch is read back after saving, so the music follows what was stored.
            if (IsMusicOff())
                bgmSource.Pause();
            else
                bgmSource.Play();
        }
    }
}
