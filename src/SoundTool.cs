/*
 * Owns one shared AudioListener and seven AudioSources created on first use: one for music, three
 * for effects and three for voices, all attached to the listener's GameObject. Every Play method
 * follows the same steps. It scales the 0 to 100 volume by soundVolume and rejects a null clip or
 * too low a volume. It then finds or creates the listener, creates its channel's source if needed,
 * sets pitch, loop, clip and volume/100, and starts playback. A channel holds one clip at a time,
 * so a new clip cuts off the current one while other channels carry on. The setters and Stop
 * methods act only on sources that already exist.
 */
using UnityEngine;

public static class SoundTool
{

  /// <summary>
  /// Cached after the first lookup, and every source lives on its GameObject. If that object is
  /// destroyed, Unity's null comparison makes the == null checks below true, so the listener and
  /// sources are created again on the next play.
  /// </summary>
  static AudioListener mListener;
  static AudioSource sourceBGM;
  static AudioSource sourceSE;
  static AudioSource sourceSE2;
  static AudioSource sourceSE3;
  static AudioSource sourceHumanVoice1;
  static AudioSource sourceHumanVoice2;
  static AudioSource sourceHumanVoice3;

  static float _seVolume;
  static float _bgmVolume;

  /// <summary>
  /// Multiplier applied to each play call's volume before dividing by 100. It defaults to 1 and is
  /// read only when playback starts, so changing it does not alter sources that are already
  /// playing.
  /// </summary>
  static float mGlobalVolume = 1f;

  /// <summary>
  /// Global volume modifier.
  /// </summary>

  static public float soundVolume
  {
    get
    {
      return mGlobalVolume;
    }
    set
    {
      if (mGlobalVolume != value)
      {
        mGlobalVolume = value;
      }
    }
  }

  /// <summary>
  /// Play the specified AudioClip with the specified volume and pitch.
  /// </summary>

  static public AudioSource PlaySoundBGM(AudioClip clip, float volume, float pitch, bool loop)
  {
    // Worked example: PlayBGM passes 70, which times 1 stays 70, and the source gets 0.7.
    volume *= soundVolume;
    Debug.Log("PlaySoundBGM  enter");

    // Music passes with volume 0, unlike the effect channels' 0.01 threshold, so a muted track
    // still starts and setVolumeBGM can raise it later.
    if (clip != null && volume >= 0f)
    {
      // Lookup order: any AudioListener in the scene, else a new one on Camera.main, else a new
      // one on any camera. With no camera at all, nothing plays, null is returned, and the search
      // runs again on the next call.
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceBGM == null)
        {
          // Created once and reused, so music is always a single source.
          sourceBGM = mListener.gameObject.AddComponent<AudioSource>();
        }

        sourceBGM.pitch = pitch;
        if (loop == true)
        {
          sourceBGM.loop = true;
        }
        else
        {
          sourceBGM.loop = false;
        }
        sourceBGM.clip = clip;
        // Converts the 0 to 100 scale to AudioSource's 0 to 1 range.
        sourceBGM.volume = volume / 100f;

        Debug.Log("PlaySoundBGM  sourceBGM.volume=" + sourceBGM.volume);
        sourceBGM.Play();
        return sourceBGM;
      }
    }
    return null;
  }

  /// <summary>
  /// Play the specified AudioClip with the specified volume and pitch.
  /// </summary>

  static public AudioSource PlaySoundSE3(AudioClip clip, float volume, float pitch, bool loop)
  {
    volume *= soundVolume;

    // The threshold is on the 0 to 100 scale, so a volume of 0, or a soundVolume of 0, skips
    // playback and returns null rather than playing silently.
    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceSE3 == null)
        {
          sourceSE3 = mListener.gameObject.AddComponent<AudioSource>();
        }

        if (sourceSE3.isPlaying)
        {

        }
        sourceSE3.pitch = pitch;
        // Effect channels never loop, whatever loop argument is passed.
        sourceSE3.loop = false;
        sourceSE3.clip = clip;
        sourceSE3.volume = volume / 100f;
        sourceSE3.Play();

        return sourceSE3;
      }
    }
    return null;
  }

  /// <summary>
  /// The default arguments let callers write PlaySoundSE2(clip) to play at full volume, normal
  /// pitch and without looping.
  /// </summary>
  static public AudioSource PlaySoundSE2(AudioClip clip, float volume = 100, float pitch = 1, bool loop = false)
  {
    volume *= soundVolume;
    Debug.Log("PlaySoundSE2  enter volume = "+ volume);

    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceSE2 == null)
        {
          sourceSE2 = mListener.gameObject.AddComponent<AudioSource>();
        }
        sourceSE2.pitch = pitch;
        sourceSE2.loop = false;
        sourceSE2.clip = clip;
        sourceSE2.volume = volume / 100f;
        sourceSE2.Play();

        return sourceSE2;
      }
    }
    return null;
  }
  /// <summary>
  /// Play the specified AudioClip with the specified volume and pitch.
  /// </summary>

  static public AudioSource PlaySoundSE(AudioClip clip, float volume, float pitch, bool loop)
  {
    // This first effect channel is the only one that setVolumeSE and StopSE reach.
    volume *= soundVolume;

    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceSE == null)
        {
          sourceSE = mListener.gameObject.AddComponent<AudioSource>();
        }
        sourceSE.pitch = pitch;
        sourceSE.loop = false;
        sourceSE.clip = clip;
        sourceSE.volume = volume / 100f;
        sourceSE.Play();
   
        return sourceSE;
      }
    }
    return null;
  }

  /// <summary>
  /// Plays on voice channel 1 in the same way as the effect channels.
  /// </summary>
  static public AudioSource PlayHumanVoice1(AudioClip clip, float volume, float pitch, bool loop, ulong delayMsecond)
  {
    volume *= soundVolume;
    Debug.Log("PlayHumanVoice1  enter volume = " + volume);

    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceHumanVoice1 == null)
        {
          sourceHumanVoice1 = mListener.gameObject.AddComponent<AudioSource>();
        }
        sourceHumanVoice1.pitch = pitch;
        sourceHumanVoice1.loop = false;
        sourceHumanVoice1.clip = clip;
        sourceHumanVoice1.volume = volume / 100f;
        // A positive delayMsecond is passed to AudioSource.Play(ulong). Zero uses the plain Play()
        // for immediate start.
        if (delayMsecond > 0)
        {
          sourceHumanVoice1.Play(delayMsecond);
        }
        else
        {
          sourceHumanVoice1.Play();
        }

        return sourceHumanVoice1;
      }
    }
    return null;
  }

  /// <summary>
  /// Same steps as PlayHumanVoice1 but on its own source, so it can overlap voices on channels 1
  /// and 3.
  /// </summary>
  static public AudioSource PlayHumanVoice2(AudioClip clip, float volume, float pitch, bool loop, ulong delayMsecond)
  {
    volume *= soundVolume;
    Debug.Log("PlayHumanVoice1  enter volume = " + volume);

    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceHumanVoice2 == null)
        {
          sourceHumanVoice2 = mListener.gameObject.AddComponent<AudioSource>();
        }
        sourceHumanVoice2.pitch = pitch;
        sourceHumanVoice2.loop = false;
        sourceHumanVoice2.clip = clip;
        sourceHumanVoice2.volume = volume / 100f;
        if (delayMsecond > 0)
        {
          sourceHumanVoice2.Play(delayMsecond);
        }
        else
        {
          sourceHumanVoice2.Play();
        }

        return sourceHumanVoice2;
      }
    }
    return null;
  }

  /// <summary>
  /// Same steps again on the third voice source.
  /// </summary>
  static public AudioSource PlayHumanVoice3(AudioClip clip, float volume, float pitch, bool loop, ulong delayMsecond)
  {
    volume *= soundVolume;
    Debug.Log("PlayHumanVoice1  enter volume = " + volume);

    if (clip != null && volume > 0.01f)
    {
      if (mListener == null)
      {
        mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;

        if (mListener == null)
        {
          Camera cam = Camera.main;
          if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
          if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
        }
      }

      if (mListener != null)
      {
        if (sourceHumanVoice3 == null)
        {
          sourceHumanVoice3 = mListener.gameObject.AddComponent<AudioSource>();
        }
        sourceHumanVoice3.pitch = pitch;
        sourceHumanVoice3.loop = false;
        sourceHumanVoice3.clip = clip;
        sourceHumanVoice3.volume = volume / 100f;
        if (delayMsecond > 0)
        {
          sourceHumanVoice3.Play(delayMsecond);
        }
        else
        {
          sourceHumanVoice3.Play();
        }

        return sourceHumanVoice3;
      }
    }
    return null;
  }

  /// <summary>
  /// Sets the live music volume without restarting the clip, with the 0 to 100 value divided by 100
  /// (70 becomes 0.7). soundVolume is not applied. If no music has played yet, the source does not
  /// exist and nothing changes.
  /// </summary>
  public static void setVolumeBGM(int volume)
  {
    Debug.Log("SoundTool setVolumeBGM  volume=" + volume);
    if (sourceBGM != null)
    {
      Debug.Log("SoundTool setVolumeBGM  sourceBGM!=null");
      sourceBGM.volume = volume / 100f;
      Debug.Log("PlaySoundBGM  sourceBGM.volume=" + sourceBGM.volume);
     
    }
  }

  /// <summary>
  /// Changes only the first effect source. The next PlaySoundSE on that channel overwrites it with
  /// its own volume.
  /// </summary>
  public static void setVolumeSE(int volume)
  {
    if (sourceSE != null)
    {
      sourceSE.volume = volume / 100f;
    }
  }

  /// <summary>
  /// Stops the music but keeps the source, so the next PlaySoundBGM reuses it.
  /// </summary>
  public static void StopSound()
  {
    if(sourceBGM != null)
    {
      Debug.Log("stop bgm.");
      sourceBGM.Stop();
    }
  }

  /// <summary>
  /// Stops only the first effect channel. The other effect and voice channels go on playing.
  /// </summary>
  public static void StopSE()
  {
    if(sourceSE != null)
    {
      sourceSE.Stop ();
    }
  }
}
