using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

/// <summary>
/// Persistent sound manager; music and effects are looked up by name in the arrays set in the
/// inspector.
/// </summary>
public class SoundView : MonoBehaviour
{
    [Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;

        [Range(0f, 1f)]
        public float volume = 1;

        public bool loop;

        [HideInInspector]
        public AudioSource source;

        [HideInInspector]
        public bool isChanging;
    }

    public Sound[] musics;
    public Sound[] effects;

    public bool muteMusic = false;
    public bool muteEffects = false;

    public static SoundView Instance { get; private set; }

    // Use this for initialization
    void Start()
    {
        // Only the first instance survives scene loads, but a duplicate still runs the rest of
        // Start before its destruction takes effect.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
        }

        // Load music preference
        if (PlayerPrefs.HasKey("music"))
        {
            // turn on if 1 or off if 0
            if (PlayerPrefs.GetInt("music") == 0)
            {
                muteMusic = true;
            }
        }
        else // default = turn on
        {
            PlayerPrefs.SetInt("music", 1);
            PlayerPrefs.Save();
        }

        // Load effects preference
        if (PlayerPrefs.HasKey("effects"))
        {
            // turn on if 1 or off if 0
            if (PlayerPrefs.GetInt("effects") == 0)
            {
                muteEffects = true;
            }
        }
        else // default = turn on
        {
            PlayerPrefs.SetInt("effects", 1);
            PlayerPrefs.Save();
        }

        // Create all the audio game objects and put the audio source to each one
        GameObject soundsMusic = new GameObject("Music");
        soundsMusic.transform.parent = this.transform;

        // Each sound gets its own AudioSource, all on one child object, so sounds can play and
        // fade independently.
        foreach (Sound s in musics)
        {
            s.source = soundsMusic.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.loop = s.loop;
        }

        GameObject soundEffects = new GameObject("Effects");
        soundEffects.transform.parent = this.transform;

        foreach (Sound s in effects)
        {
            s.source = soundEffects.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.loop = s.loop;
        }
    }

    // Musics controller
    public void PlayMusic(string audioName, float fadeInTime)
    {
        // A muted music request is dropped, not queued, so unmuting later does not start it.
        if (!muteMusic)
        {
            // Search the sound in the audio pile of music
            Sound s = Array.Find(musics, sound => sound.name == audioName);

            // Start coroutine FadeIn of music
            StartCoroutine(FadeIn(s, fadeInTime));
        }
    }

    public void StopMusic(string audioName, float fadeOutTime)
    {
         // Search the sound in the audio pile of music
        Sound s = Array.Find(musics, sound => sound.name == audioName);

        // Start coroutine FadeOut of music
        StartCoroutine(FadeOut(s, fadeOutTime));
    }

    public void StopMusics(float fadeOutTime)
    {
        for(int i = 0; i < musics.Length; i++)
        {
            Sound s = musics[i];

            StartCoroutine(FadeOut(s, fadeOutTime));
        }
    }

    // SFXs controller
    public void PlaySFX(string audioName)
    {
        if (!muteEffects)
        {
            // An unknown name leaves s null and the next line throws.
            Sound s = Array.Find(effects, sound => sound.name == audioName);

            s.source.Play();
        }
    }

    // Sounds with fade time
    public void PlaySFX(string audioName, float fadeInTime)
    {
        if (!muteEffects)
        {
            Sound s = Array.Find(effects, sound => sound.name == audioName);

            StartCoroutine(FadeIn(s, fadeInTime));
        }
    }

    public void StopSFX(string audioName, float fadeOutTime)
    {
        Sound s = Array.Find(effects, sound => sound.name == audioName);

        StartCoroutine(FadeOut(s, fadeOutTime));
    }

    // Coroutine to fade the sound in a specified time
    IEnumerator FadeIn(Sound sound, float fadeTime)
    {
        // Waits while the sound's fade
        while(sound.isChanging)
        {
            yield return null;
        }

        // If it is already playing, do nothing
        if (!sound.source.isPlaying)
        {
            sound.isChanging = true;

            AudioSource audioSource = sound.source;
            // The current volume is taken as the target and restored at the end, so a source
            // already faded to zero would fade in to zero.
            float endVolume = audioSource.volume;

            audioSource.volume = 0f;
            audioSource.Play();

            while (audioSource.volume < endVolume)
            {
                // Scaled by the end volume so the fade lasts about fadeTime whatever the level.
                audioSource.volume += endVolume * Time.deltaTime / fadeTime;

                yield return null;
            }

            audioSource.volume = endVolume;

            sound.isChanging = false;
        }
    }

    // Coroutine to fade the sound out in a specified time
    IEnumerator FadeOut(Sound sound, float fadeTime)
    {
        // Waits while the sound's fade
        while (sound.isChanging)
        {
            yield return null;
        }

        // If it is not playing, do nothing
        if (sound.source.isPlaying)
        {
            sound.isChanging = true;

            AudioSource audioSource = sound.source;
            float startVolume = audioSource.volume;

            while (audioSource.volume > 0)
            {
                // Scaled by the start volume so the fade lasts about fadeTime whatever the level.
                audioSource.volume -= startVolume * Time.deltaTime / fadeTime;

                yield return null;
            }

            audioSource.Stop();
            // The volume is restored after stopping so the next play starts at its configured
            // level.
            audioSource.volume = startVolume;

            sound.isChanging = false;
        }
    }
}
