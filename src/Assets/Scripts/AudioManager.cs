/*
 * Plays music and effects through three AudioSources added to its own object: one for music, one
 * for effects that replace each other, and one for effects that overlap. Volumes come from
 * Settings, and ReloadSettings pushes them to the sources. A fade-out coroutine lowers a source to
 * silence over FadeTime. The source's entry in FadingSources is what keeps that fade alive, so
 * starting new sound on the source removes the entry and cancels the fade before it can stop the
 * source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects (clips under Resources/Audio) at the volumes of the options.
/// </summary>
internal class AudioManager : MonoBehaviour
{
    private const float FadeTime = 1f;

    /// <summary>
    /// Clips by name, loaded on first use. A name that Resources.Load finds nothing for is stored
    /// as null and not looked up again.
    /// </summary>
    private readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
    private AudioSource MusicSource;
    private AudioSource EffectSource;
    private AudioSource SeparateEffectsSource;
    /// <summary>
    /// Because this is a set, two fades of one source share one entry: the first to end removes it,
    /// and the other then ends as if cancelled.
    /// </summary>
    private readonly HashSet<AudioSource> FadingSources = new HashSet<AudioSource>();

    public float MusicVolume
    {
        get { return Settings.Audio_MusicVolume; }
        set { Settings.Audio_MusicVolume = value; ReloadSettings(); }
    }

    public float EffectsVolume
    {
        get { return Settings.Audio_EffectsVolume; }
        set { Settings.Audio_EffectsVolume = value; ReloadSettings(); }
    }

    private void Awake()
    {
        MusicSource = gameObject.AddComponent<AudioSource>();
        EffectSource = gameObject.AddComponent<AudioSource>();
        SeparateEffectsSource = gameObject.AddComponent<AudioSource>();
        ReloadSettings();
    }

    public void ReloadSettings()
    {
        MusicSource.volume = MusicVolume;
        EffectSource.volume = EffectsVolume;
        SeparateEffectsSource.volume = EffectsVolume;
    }

    /// <summary>Plays an effect in place of the one playing.</summary>
    public void PlayEffect(string name)
    {
        CancelFade(EffectSource);
        EffectSource.volume = EffectsVolume;
        EffectSource.clip = GetClip(name);
        EffectSource.Play();
    }

    /// <summary>Plays an effect alongside the one playing.</summary>
    public void PlayEffectSeperately(string name)
    {
        SeparateEffectsSource.clip = GetClip(name);
        SeparateEffectsSource.Play();
    }

    public void FadeoutEffect()
    {
        StartCoroutine(FadeOut(EffectSource, null));
    }

    public void StartMusicImmediately(AudioClip clip)
    {
        CancelFade(MusicSource);
        MusicSource.volume = MusicVolume;
        MusicSource.clip = clip;
        MusicSource.Play();
    }

    public void StartMusicFadeoutCurrent(AudioClip clip)
    {
        // Stop does not clear the clip, so once music has played, later changes take this branch
        // and fade the old music out first.
        if (MusicSource.clip != null)
        {
            StartCoroutine(FadeOut(MusicSource, clip));
        }
        else
        {
            StartMusicImmediately(clip);
        }
    }

    /// <summary>Stops a fade of the source; the fade sees it and ends.</summary>
    private void CancelFade(AudioSource source)
    {
        FadingSources.Remove(source);
    }

    private IEnumerator FadeOut(AudioSource source, AudioClip next)
    {
        FadingSources.Add(source);
        float startVolume = source.volume;
        for (float time = 0f; time < FadeTime && FadingSources.Contains(source); time += Time.deltaTime)
        {
            // For example, from 0.8, half a second in, the volume is 0.4. The loop ends at one
            // second without quite reaching zero, and Stop then silences it.
            source.volume = startVolume * (1f - time / FadeTime);
            yield return null;
        }
        if (!FadingSources.Remove(source))
        {
            yield break;
        }
        source.Stop();
        if (next != null)
        {
            StartMusicImmediately(next);
        }
        else
        {
            ReloadSettings();
        }
    }

    private AudioClip GetClip(string name)
    {
        if (!Clips.TryGetValue(name, out AudioClip clip))
        {
            clip = Resources.Load<AudioClip>("Audio/" + name);
            Clips[name] = clip;
        }
        return clip;
    }
}
