/*
 * Maps integer ids to AudioClips assigned in the inspector and hands each clip to SoundTool, which
 * owns the AudioSources that play them. Start stores the component as the static instance and
 * starts the main-menu music, so other code reaches it through GetInstance. Each play call first
 * checks SettingManager's BGM or SE flag. It then replaces the caller's volume with a fixed level:
 * 70 for music, 36 for effects and 100 for voices. After that it picks the clip and the SoundTool
 * channel. The static volume setters work the same way and collapse any positive value onto those
 * fixed levels.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
  /// <summary>
  /// Music ids that PlayBGM switches on; any other id plays nothing.
  /// </summary>
  public const int BGM_CLIP_BG = 1;
  public const int BGM_CLIP_MAINMENU = 2;

  /// <summary>
  /// Effect ids for PlaySE. An id is only playable on a channel whose switch lists it, so
  /// SE_CLIP_SAND sounds only with source 3 and SE_CLIP_ROCK only with source 2.
  /// </summary>
  public const int SE_CLIP_DESTROYING = 1;
  public const int SE_CLIP_FALL_GROUND = 2;
  public const int SE_CLIP_DESTROY = 3;
  public const int SE_CLIP_MAGIC_LIGHT = 4;
  public const int SE_CLIP_MAGIC_FIRE = 5;
  public const int SE_CLIP_MAGIC_YELLOW = 6;
  public const int SE_CLIP_MAGIC_CLOCK = 7;
  public const int SE_CLIP_COMBO_3 = 9;
  public const int SE_CLIP_COMBO_4 = 10;
  public const int SE_CLIP_COMBO_5 = 11;
  public const int SE_CLIP_COMBO_6 = 12;
  public const int SE_CLIP_COMBO_7 = 13;
  public const int SE_CLIP_MGIC_ORIG = 14;
  public const int SE_CLIP_STAGE_COMPLETE = 15;
  public const int SE_CLIP_CHAIN_OUT = 16;
  public const int SE_CLIP_WARNING = 17;
  public const int SE_CLIP_CORNS = 18;
  public const int SE_CLIP_USE_CORNS = 19;
  public const int SE_CLIP_SAND = 20;
  public const int SE_CLIP_ROCK = 21;
  public const int SE_CLIP_COMPLETE = 22;

  /// <summary>
  /// Voice ids for PlayHumenVoice. Each selects one clip field, and ids 1 to 9 select the digit
  /// clips seOne to seNine.
  /// </summary>
  public const int HUMAN_VOICE_ONE = 1;
  public const int HUMAN_VOICE_TWO = 2;
  public const int HUMAN_VOICE_THREE = 3;
  public const int HUMAN_VOICE_FOUR = 4;
  public const int HUMAN_VOICE_FIVE = 5;
  public const int HUMAN_VOICE_SIX = 6;
  public const int HUMAN_VOICE_SEVEN = 7;
  public const int HUMAN_VOICE_EIGHT = 8;
  public const int HUMAN_VOICE_NINE = 9;
  public const int HUMAN_VOICE_GREAT = 10;
  public const int HUMAN_VOICE_GOOD_JOB = 11;
  public const int HUMAN_VOICE_AWESOME = 12;
  public const int HUMAN_VOICE_BLOCKS_LEFT = 13;
  public const int HUMAN_VOICE_BLOCK_LEFT = 14;
  public const int HUMAN_VOICE_GAME_OVER = 15;
  public const int HUMAN_VOICE_MINUTE = 16;
  public const int HUMAN_VOICE_MINUTES = 17;
  public const int HUMAN_VOICE_SECONDS = 18;
  public const int HUMAN_VOICE_STAGE_COMPLETE = 19;
  public const int HUMAN_VOICE_STONE_LEFT = 20;
  public const int HUMAN_VOICE_STONES_LEFT = 21;
  public const int HUMAN_VOICE_THIRTY = 22;
  public const int HUMAN_VOICE_WRONG_CLICK = 23;
  /// <summary>
  /// Assigned in the Unity inspector. A clip left unassigned stays null, and SoundTool returns
  /// without playing a null clip, so that id then makes no sound.
  /// </summary>
  public AudioClip bgmClipbg;
  public AudioClip bgmClipmainmenu;

  public AudioClip seClipDestroying;
  public AudioClip seClipFallGround;
  public AudioClip seClipDestroy;
  public AudioClip seMagicLight;
  public AudioClip seMagicFire;
  public AudioClip seMagicYellow;
  public AudioClip seMagicClock;
  public AudioClip seCombo3;
  public AudioClip seCombo4;
  public AudioClip seCombo5;
  public AudioClip seCombo6;
  public AudioClip seCombo7;
  public AudioClip seMagicOrig;
  public AudioClip seStageComplete;
  public AudioClip seChainOut;
  public AudioClip seWarning;
  public AudioClip seCorns;
  public AudioClip seUseCorns;
  public AudioClip seSand;
  public AudioClip seRock;
  public AudioClip seComplete;

  public AudioClip buttonClick;

  public AudioClip seOne;
  public AudioClip seTwo;
  public AudioClip seThree;
  public AudioClip seFour;
  public AudioClip seFive;
  public AudioClip seSix;
  public AudioClip seSeven;
  public AudioClip seEight;
  public AudioClip seNine;
  public AudioClip seGreat;
  public AudioClip seGoodJob;
  public AudioClip seAwesome;
  public AudioClip seBlocksLeft;
  public AudioClip seBlockLeft;
  public AudioClip seGameOver;
  public AudioClip seMinute;
  public AudioClip seMinutes;
  public AudioClip seSeconds;
  /// <summary>
  /// Voice clip for HUMAN_VOICE_STAGE_COMPLETE, kept apart from the seStageComplete effect that
  /// PlaySE plays for SE_CLIP_STAGE_COMPLETE.
  /// </summary>
  public AudioClip seStageCompleteHV;
  public AudioClip seStoneLeft;
  public AudioClip seStonesLeft;
  public AudioClip seThirty;
  public AudioClip seWrongClick;

  /// <summary>
  /// Set only in Start, so it stays null until some MusicManager has started.
  /// </summary>
  private static MusicManager _instance;

  // Use this for initialization
  void Start ()
  {

    // Must come before the next line, because PlayBGM is reached through GetInstance, which
    // returns this field.
    _instance = this;
    Debug.Log("MusicManager start background music");
    // The 100 passed here does not decide the level, because PlayBGM replaces it with 70 or 0.
    GetInstance().PlayBGM (MusicManager.BGM_CLIP_MAINMENU, 100);

  }

  // Update is called once per frame
  void Update ()
  {
	
  }

  /// <summary>
  /// Returns null if called before Start has run. If several MusicManagers exist, the one started
  /// last is returned.
  /// </summary>
  public static MusicManager GetInstance() {
    return _instance;
  }

  /// <summary>
  /// The volume argument is overwritten: 0 when music is disabled, otherwise 70. SoundTool plays
  /// music whenever volume is at least 0, so with 0 the clip still starts, only silently. It loops
  /// at pitch 1.
  /// </summary>
  public void PlayBGM(int id, int volume) {
    if (!SettingManager.GetInstance().IsBGMEnable()) {
      volume = 0;
    } else {
      volume = 70;
    }
    Debug.Log ("Play bgm.");
    switch (id) {
    case MusicManager.BGM_CLIP_BG:
      SoundTool.PlaySoundBGM (bgmClipbg, volume, 1, true);
      break;
    case MusicManager.BGM_CLIP_MAINMENU:
      SoundTool.PlaySoundBGM (bgmClipmainmenu, volume, 1, true);
      break;
    }
  }

  /// <summary>
  /// Stops only the music source. Effect and voice channels go on playing.
  /// </summary>
  public void StopBGM() {
    SoundTool.StopSound ();
  }

  /// <summary>
  /// Stops only SoundTool's first effect channel. Channels 2 and 3 and the voice channels keep
  /// playing.
  /// </summary>
  public void StopSound() {
    SoundTool.StopSE ();
  }

  public void PlaySEPending(int id, int volume) {
    
  }

  /// <summary>
  /// Voices are gated by the SE setting, not a separate one. An id outside 1 to 23 leaves clip
  /// null, and a source outside 1 to 3 matches no case, so either way nothing plays.
  /// </summary>
  public void PlayHumenVoice(int id, int volume = 100, int source = 1, ulong delayMsecond = 0) {
    if (!SettingManager.GetInstance().IsSEEnable()) {
      return;
    }
    // The volume argument is replaced, so every voice plays at 100, which becomes 1.0 in SoundTool
    // when soundVolume is 1.
    volume = 100;
    AudioClip clip = null;
    switch (id) {
    case MusicManager.HUMAN_VOICE_ONE :
      clip = seOne;
      break;
    case MusicManager.HUMAN_VOICE_TWO :
      clip = seTwo;
      break;
    case MusicManager.HUMAN_VOICE_THREE :
      clip = seThree;
      break;
    case MusicManager.HUMAN_VOICE_FOUR :
      clip = seFour;
      break;
    case MusicManager.HUMAN_VOICE_FIVE :
      clip = seFive;
      break;
    case MusicManager.HUMAN_VOICE_SIX :
      clip = seSix;
      break;
    case MusicManager.HUMAN_VOICE_SEVEN :
      clip = seSeven;
      break;
    case MusicManager.HUMAN_VOICE_EIGHT :
      clip = seEight;
      break;
    case MusicManager.HUMAN_VOICE_NINE :
      clip = seNine;
      break;
    case MusicManager.HUMAN_VOICE_GREAT :
      clip = seGreat;
      break;
    case MusicManager.HUMAN_VOICE_GOOD_JOB :
      clip = seGoodJob;
      break;
    case MusicManager.HUMAN_VOICE_AWESOME :
      clip = seAwesome;
      break;
    case MusicManager.HUMAN_VOICE_BLOCKS_LEFT :
      clip = seBlocksLeft;
      break;
    case MusicManager.HUMAN_VOICE_BLOCK_LEFT :
      clip = seBlockLeft;
      break;
    case MusicManager.HUMAN_VOICE_GAME_OVER :
      clip = seGameOver;
      break;
    case MusicManager.HUMAN_VOICE_MINUTE:
      clip = seMinute;
      break;
    case MusicManager.HUMAN_VOICE_MINUTES:
      clip = seMinutes;
      break;
    case MusicManager.HUMAN_VOICE_SECONDS:
      clip = seSeconds;
      break;
    case MusicManager.HUMAN_VOICE_STAGE_COMPLETE :
      clip = seStageCompleteHV;
      break;
    case MusicManager.HUMAN_VOICE_STONE_LEFT :
      clip = seStoneLeft;
      break;
    case MusicManager.HUMAN_VOICE_STONES_LEFT :
      clip = seStonesLeft;
      break;
    case MusicManager.HUMAN_VOICE_THIRTY :
      clip = seThirty;
      break;
    case MusicManager.HUMAN_VOICE_WRONG_CLICK :
      clip = seWrongClick;
      break;
    }
    // Each of the three voice channels is its own AudioSource, so voices on different channels can
    // overlap. A new voice on a busy channel replaces the one playing there.
    switch (source) {
    case 1 :
      SoundTool.PlayHumanVoice1 (clip, volume, 1, false, delayMsecond);
      break;
    case 2 :
      SoundTool.PlayHumanVoice2 (clip, volume, 1, false, delayMsecond);
      break;
    case 3 :
      SoundTool.PlayHumanVoice3 (clip, volume, 1, false, delayMsecond);
      break;
    }
  }

  /// <summary>
  /// Each source channel accepts a different set of ids. For example, PlaySE(SE_CLIP_DESTROY, v, 1)
  /// plays on channel 1, while the same id with source 2 matches no case and makes no sound.
  /// SE_CLIP_MAGIC_LIGHT is the only id listed on both channel 2 and channel 3.
  /// </summary>
  public void PlaySE(int id, int volume, int source = 1) {
    if (!SettingManager.GetInstance().IsSEEnable()) {
      return;
    }

    // Fixed level of 36 on SoundTool's 0 to 100 scale, which becomes AudioSource volume 0.36 when
    // soundVolume is 1.
    volume = 36;
    switch(source) {
    case 1 :
      switch (id) {
      case MusicManager.SE_CLIP_DESTROYING:
        SoundTool.PlaySoundSE (seClipDestroying, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_FALL_GROUND:
        SoundTool.PlaySoundSE (seClipFallGround, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_DESTROY:
        SoundTool.PlaySoundSE (seClipDestroy, volume, 1, false);
        break;
      }
      break;
    case 2 :
      
      // Logging on channel 2 only. It does not change playback.
      Debug.Log("PlaySE enter 2222 id="+id);
      switch (id) {  
      case MusicManager.SE_CLIP_STAGE_COMPLETE :
        SoundTool.PlaySoundSE2 (seStageComplete, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_CHAIN_OUT :
        SoundTool.PlaySoundSE2 (seChainOut, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_WARNING :
        SoundTool.PlaySoundSE2 (seWarning, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_CORNS :
        SoundTool.PlaySoundSE2 (seCorns, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_USE_CORNS :
        SoundTool.PlaySoundSE2 (seUseCorns, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_ROCK:
        SoundTool.PlaySoundSE2 (seRock, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMPLETE:
        Debug.Log("PlaySE enter 2222 SE_CLIP_COMPLETE");
        SoundTool.PlaySoundSE2 (seComplete, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MAGIC_LIGHT:
        SoundTool.PlaySoundSE2 (seMagicLight, volume, 1, false);
        break;
      }
      break;
    case 3 :
      switch (id) {
      case MusicManager.SE_CLIP_DESTROYING:
        SoundTool.PlaySoundSE3 (seClipDestroying, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_FALL_GROUND:
        SoundTool.PlaySoundSE3 (seClipFallGround, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_DESTROY:
        SoundTool.PlaySoundSE3 (seClipDestroy, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MAGIC_LIGHT:
        SoundTool.PlaySoundSE3 (seMagicLight, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MAGIC_FIRE:
        SoundTool.PlaySoundSE3 (seMagicFire, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MAGIC_YELLOW:
        SoundTool.PlaySoundSE3 (seMagicYellow, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MAGIC_CLOCK:
        SoundTool.PlaySoundSE3 (seMagicClock, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMBO_3:
        SoundTool.PlaySoundSE3 (seCombo3, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMBO_4:
        SoundTool.PlaySoundSE3 (seCombo4, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMBO_5:
        SoundTool.PlaySoundSE3 (seCombo5, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMBO_6:
        SoundTool.PlaySoundSE3 (seCombo6, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_COMBO_7:
        SoundTool.PlaySoundSE3 (seCombo7, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_MGIC_ORIG:
        SoundTool.PlaySoundSE3 (seMagicOrig, volume, 1, false);
        break;
      case MusicManager.SE_CLIP_SAND:
        SoundTool.PlaySoundSE3 (seSand, volume, 1, false);
        break;
      }
      break; 
    }
  }

  /// <summary>
  /// Any positive value is replaced by 0.36, so 0.8 and 0.1 both end up near the 36 that PlaySE
  /// uses. Zero stays 0 and mutes. Only SoundTool's first effect source changes, and only if it
  /// already exists. The next PlaySE on that channel sets its volume again from 36.
  /// </summary>
  public static void SetSoundVolume(float volume) {
    Debug.Log ("SetSoundVolume  volume=" + volume);
    if (volume > 0.0f) {
      volume = 0.36f;
    }
    SoundTool.setVolumeSE((int)(volume * 100));
  }

  /// <summary>
  /// Any positive value is replaced by 0.70, which after scaling by 100 matches the 70 that PlayBGM
  /// uses. Zero mutes. Because the music source keeps playing at volume 0 when disabled, this can
  /// bring it back up without restarting the clip.
  /// </summary>
  public static void SetBGMVolume(float volume) {
    Debug.Log ("SetBGMVolume  volume=" + volume);
    if (volume > 0.0f) {
      volume = 0.70f;
    }
    SoundTool.setVolumeBGM((int)(volume * 100));
  }
}
