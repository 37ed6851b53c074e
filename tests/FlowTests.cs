/*
 * Xunit tests of the game's flow across views: the start clock and its bought extensions, time-up
 * and game over, pause and resume, the pause and game-over panels, Escape from each view, and
 * high-score name entry. Each test drives a Play through its host with commands, clicks, Escape
 * and frame steps. It then reads labels, the current view, panels and the sound channels. Frame
 * counts give animations and fades time to finish before a check.
 */
using System.Threading;
using UnityEngine;
using Xunit;

public class FlowTests
{
  [Fact]
  public void ClockStartsFromTheBoughtTimeAndAnnouncesIt()
  {
    Play play = new Play();
    play.Host.Run("start 1");
    // Steps up to 300 frames until the clock label leaves its initial 0.
    for (int i = 0; i < 300 && play.Label("Time-Label") == "0"; i++)
      play.Host.Frame();
    Assert.Equal("5 : 00", play.Label("Time-Label"));
    Assert.Contains("textLabel: 5:00", play.Host.Show());
    Assert.Equal("seFive", play.Channel("sourceHumanVoice2").clip.name);
    Assert.Equal("seMinutes", play.Channel("sourceHumanVoice3").clip.name);

    Play.User.Plus2Min = true;
    play.Host.Run("start 1");
    play.Host.Frames(60);
    Assert.Equal("7 : 00", play.Label("Time-Label"));
    Assert.Equal("seSeven", play.Channel("sourceHumanVoice2").clip.name);

    // Plus2Min is still set, yet the clock shows 10:00 rather than 12:00, so the two bought
    // extensions do not add up.
    Play.User.Plus5Min = true;
    play.Host.Run("start 1");
    play.Host.Frames(60);
    Assert.Equal("10 : 00", play.Label("Time-Label"));

    // Cutting the limit to 30 seconds crosses into the warning range on the next frame.
    play.Engine.timeLimit = 30;
    play.Host.Frame();
    Assert.Equal("0 : 30", play.Label("Time-Label"));
    Assert.Equal("seWarning", play.Playing("sourceSE2"));
    Assert.True(((UIFilledSprite)Object.FindObjectOfType(typeof(UIFilledSprite))).fillAmount > 0);
  }

  [Fact]
  public void TimeUpShowsGameOverThenClearsTheBoardToTheMainView()
  {
    Play play = Play.Started(1);
    // A zero limit makes time run out within the next frames.
    play.Engine.timeLimit = 0;
    play.Host.Frames(20);
    Assert.Contains("GameOver-Panel", play.Host.Show());
    Assert.Equal("seGameOver", play.Playing("sourceHumanVoice1"));
    Assert.False(play.Engine.GameTimePlaying());

    play.Host.Frames(40);
    Assert.StartsWith("view: greeting", play.Host.Show());
    Assert.Contains("board: empty", play.Host.Show());

    // Once the game is back on the greeting view, Replay starts nothing.
    play.Host.Click("Replay");
    play.Host.Frames(60);
    Assert.StartsWith("view: greeting", play.Host.Show());
    Assert.False(play.Engine.GameTimePlaying());
  }

  [Fact]
  public void GameOverButtonsGoBackOrReplay()
  {
    Play play = Play.Started(2);
    play.Engine.timeLimit = 0;
    play.Host.Frames(20);
    play.Host.Click("Replay");
    // Replay from game over on stage 2 lands on stage index 0, which is labelled Stage 1-1.
    Assert.Equal(0, GameView.GetInstance().Stage);
    Assert.Equal("Stage 1-1", play.Label("Label"));

    play = Play.Started(2);
    play.Engine.timeLimit = 0;
    play.Host.Frames(20);
    play.Host.Click("Back");
    Assert.StartsWith("view: greeting", play.Host.Show());
    Assert.Equal("bgmClipmainmenu", play.Playing("sourceBGM"));
  }

  [Fact]
  public void PauseStopsTheClockUntilResume()
  {
    Play play = Play.Started(1);
    // The scene plays in timeMode; the paused time is given back without it too.
    play.Engine.timeMode = false;
    play.Host.Escape();
    Assert.True(play.Engine.IsGamePause());
    Assert.Equal("buttonClick", play.Playing("sourceSE2"));
    play.Host.Frames(60);
    Assert.Contains("Pause-Panel", play.Host.Show());

    // Real time passes while the game is paused. The clock still reads 5:00 afterwards, so the
    // paused second is not charged.
    Thread.Sleep(1100);
    // A second Escape leaves the pause panel and returns to the game view.
    play.Host.Escape();
    play.Host.Frames(5);
    Assert.StartsWith("view: game", play.Host.Show());
    Assert.Equal("5 : 00", play.Label("Time-Label"));

    play.Host.Click("Resume");
    play.Host.Frames(65);
    Assert.False(play.Engine.IsGamePause());
    Assert.DoesNotContain("Pause-Panel", play.Host.Show());
    Assert.Equal("5 : 00", play.Label("Time-Label"));

    // The host's app-pause command pauses a running game, as Escape does.
    play.Host.Run("app pause");
    Assert.True(play.Engine.IsGamePause());
  }

  [Fact]
  public void PausePanelRestartsStartsAnewOrLeavesForTheMenu()
  {
    Play play = Play.Started(2);
    play.Host.Escape();
    play.Host.Frames(60);
    play.Host.Click("Restart");
    // Restart goes to the map for the same stage with the board cleared, instead of replaying at
    // once.
    Assert.StartsWith("view: map", play.Host.Show());
    Assert.Equal("Stage 2", play.Label("Map-Label"));
    Assert.Contains("board: empty", play.Host.Show());

    play = Play.Started(2);
    play.Host.Escape();
    play.Host.Frames(60);
    play.Host.Click("NewGame");
    play.Host.Frames(60);
    play.Settle();
    Assert.Equal(1, Play.Stage.CurrentStage);
    // 11 cubes is stage one's full layout, the same count SceneTests checks.
    Assert.Equal(11, Object.FindObjectsOfType(typeof(GameCube)).Length);

    play = Play.Started(2);
    play.Group(1, 0, 0);
    play.Tap(0, 0);
    play.Host.Escape();
    play.Host.Frames(60);
    play.Host.Click("Menu");
    Assert.StartsWith("view: greeting", play.Host.Show());
    play.Host.Run("start 2");
    play.Host.Frames(60);
    play.Settle();
    // A fresh stage 2 from the menu deals a full 52-cube board and a new 5:00 clock, whatever the
    // earlier tap did.
    Assert.Equal(52, Object.FindObjectsOfType(typeof(GameCube)).Length);
    Assert.Equal("5 : 00", play.Label("Time-Label"));
  }

  [Fact]
  public void EscapeLeadsFromEachViewToTheGreetingThenAsksToQuit()
  {
    Play play = new Play();
    foreach (int view in new[] { UIManager.UI_VIEW_PAUSE, UIManager.UI_VIEW_RANK, UIManager.UI_VIEW_HOWTOPLAY, UIManager.UI_VIEW_STORE, UIManager.UI_VIEW_SETTING })
    {
      // Each listed view, shown directly, must return to the greeting after one Escape.
      UIManager.GetInstance().ShowView(view);
      play.Host.Escape();
      Assert.Equal(UIManager.UI_VIEW_GREETING, UIManager.GetInstance().CurrentView());
    }

    // At the greeting, Escape asks whether to quit. A second Escape dismisses the question with a
    // click sound.
    play.Host.Escape();
    Assert.Contains("Text-Label: Are you sure to quit game?", play.Host.Show());
    play.Host.Escape();
    Assert.False(MessageWindow.GetInstance().IsMessageWindowOn());
    Assert.Equal("buttonClick", play.Playing("sourceSE2"));
  }

  [Fact]
  public void NewHighScoreNameIsSavedAndShown()
  {
    Play play = Play.Started(1);
    // Calls the time-up step directly, so the name entry appears without waiting out the clock.
    GameView.GetInstance().OnTimeupFadeInComplete();
    play.Host.Frames(130);
    play.Host.Run("type ACE");
    play.Host.Click("OK");
    play.Host.Frames(130);
    Assert.Equal("ACE", Play.User.GetUserName());
    // After OK, the name input's parent has moved to x = -768.
    Assert.Equal(-768f, play.Host.NameInput.transform.parent.localPosition.x);

    GameView.GetInstance().OnTimeupFadeInComplete();
    play.Host.Frames(130);
    // Typing nothing saves the default name HIGH SCORE.
    play.Host.Run("type");
    play.Host.Click("OK");
    Assert.Equal("HIGH SCORE", Play.User.GetUserName());

    Play.User.SetNewHighScore(42);
    UIManager.GetInstance().ShowView(UIManager.VIEW_MAIN);
    play.Host.Frame();
    Assert.Contains("HighScore-Label: HIGH SCORE", play.Host.Show());
    Assert.Contains("HighScoreValue-Label: 42", play.Host.Show());
  }
}
