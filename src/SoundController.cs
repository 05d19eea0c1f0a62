/*
 * Awake gives each of the four clips its own AudioSource on this GameObject, so sounds can overlap
 * and take separate volumes; only music loops. SetMusicLevel sets music alone, and
 * SetSoundEffectLevel sets the other three. All play and volume calls use these sources, so Awake
 * must run first.
 */
using UnityEngine;

/// <summary>
/// Plays the menu and race sounds on its own audio sources, with the clips set in the scene.
/// </summary>
public class SoundController : DRAVATROSingleManager<SoundController>
{
    public AudioClip ButtonClip;
    public AudioClip MusicClip;
    public AudioClip CarPassClip;
    public AudioClip CarPassClip2;

    private AudioSource mButtonSource;
    private AudioSource mMusicSource;
    private AudioSource mCarPassSource;
    private AudioSource mCarPassSource2;

    void Awake()
    {
        // Each clip is read once here, so a clip assigned after Awake does not reach its source.
        mButtonSource = CreateSource(ButtonClip);
        mMusicSource = CreateSource(MusicClip);
        mMusicSource.loop = true;
        mCarPassSource = CreateSource(CarPassClip);
        mCarPassSource2 = CreateSource(CarPassClip2);
    }

    private AudioSource CreateSource(AudioClip clip)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    public void PlayButtonSound()
    {
        mButtonSource.Play();
    }

    public void SetMusicLevel(float level)
    {
        mMusicSource.volume = level;
    }

    public void SetSoundEffectLevel(float level)
    {
        mButtonSource.volume = level;
        mCarPassSource.volume = level;
        mCarPassSource2.volume = level;
    }

    /// <summary>
    /// False while the sound still plays from an earlier call.
    /// </summary>
    public bool PlayCarPassSound()
    {
        return PlayIfFree(mCarPassSource);
    }

    public bool PlayCarPassSound2()
    {
        return PlayIfFree(mCarPassSource2);
    }

    /// <summary>
    /// A busy source is left playing rather than restarted, so a second pass during the first is
    /// dropped, not cut short.
    /// </summary>
    private bool PlayIfFree(AudioSource source)
    {
        if (source.isPlaying)
        {
            return false;
        }
        source.Play();
        return true;
    }
}
