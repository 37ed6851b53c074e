/*
 * Xunit tests of winning a stage: clearing the last group, reaching the score target, and the
 * complete-level and next-stage panels. They also check what follows a win: coins for the seconds
 * left, the map view, and the big-level view after stage 5. LastGroupLeft gilds the board so that
 * one tap on a three-cell group finishes it.
 */
using UnityEngine;
using Xunit;

public class WinTests
{
  /// <summary>
  /// Turns every cell but the group's gold, and makes the group.
  /// </summary>
  static void LastGroupLeft(Play play, params int[] cells)
  {
    for (int row = 0; row < play.Engine.row; row++)
    {
      for (int col = 0; col < play.Engine.colum; col++)
      {
        // A hole is a wall that is neither kind of block wall, and holes are left as they are.
        bool hole = Play.Stage.BackgroundBlockWall(row, col) && !Play.Stage.BackgroundBlockWall1(row, col) && !Play.Stage.BackgroundBlockWall2(row, col);
        bool inGroup = false;
        for (int i = 0; i < cells.Length; i += 2)
          inGroup |= cells[i] == row && cells[i + 1] == col;
        if (!hole && !inGroup)
          Play.Stage.SetBackgroundGold(row, col);
      }
    }
    play.Group(1, cells);
  }

  [Fact]
  public void StageOneWonPaysTheSecondsLeftAndShowsTheMap()
  {
    Play play = Play.Started(1);
    // Clicked before the win, CompleteLevel leaves the user on stage 1.
    play.Host.Click("CompleteLevel");
    Assert.Equal(1, Play.User.Stage);
    LastGroupLeft(play, 0, 2, 0, 3, 0, 4);

    play.Tap(0, 3);
    play.Host.Frames(40);
    Assert.Contains("CompleteLevel-Panel", play.Host.Show());
    Assert.Equal("seStageCompleteHV", play.Channel("sourceHumanVoice1").clip.name);
    Assert.Equal("seComplete", play.Channel("sourceSE2").clip.name);
    Assert.False(play.Engine.GameTimePlaying());
    Assert.Equal("Stage 2", play.Label("NextStage-Label"));

    play.Host.Click("CompleteLevel");
    Assert.Equal(2, Play.User.Stage);
    play.Host.Frames(100);
    Assert.Equal("seCorns", play.Channel("sourceSE2").clip.name);
    play.Host.Frames(300);

    Assert.StartsWith("view: map", play.Host.Show());
    Assert.Equal("Stage 2", play.Label("Map-Label"));
    // The reward follows the seconds left on the 300-second clock. The range of 295 to 300 allows
    // up to five seconds to pass before the win.
    Assert.InRange(Play.User.Corns, 150 + 295, 150 + 300);
    Assert.Contains("board: empty", play.Host.Show());
  }

  [Fact]
  public void StageFiveWonEndsTheGroupOnTheBigLevelView()
  {
    Play play = Play.Started(5);
    LastGroupLeft(play, 7, 1, 7, 2, 7, 3);

    play.Tap(7, 2);
    play.Host.Frames(40);
    play.Host.Click("CompleteLevel");
    play.Host.Frames(400);

    Assert.StartsWith("view: big-level-finish", play.Host.Show());
    // After stage 5 the user advances to stage 6.
    Assert.Equal(6, Play.User.Stage);
  }

  [Fact]
  public void NextStagePanelNamesTheGroupAndStartsTheGame()
  {
    Play play = new Play();
    play.Host.Run("start 8");
    // Stage 8 is labelled Stage 2-3 right at the start.
    Assert.Equal("Stage 2-3", play.Label("Label"));
    play.Host.Frames(60);
    Assert.True(play.Engine.GameTimePlaying());
    Assert.Equal(8, GameView.GetInstance().Stage);
    // While the game runs, NextStage leaves the stage unchanged.
    play.Host.Click("NextStage");
    play.Host.Frames(30);
    Assert.Equal(8, GameView.GetInstance().Stage);

    play = new Play();
    play.Host.Run("start 3");
    play.Host.Frames(2);
    // Two frames in, before the clock starts, NextStage begins play on stage 3.
    play.Host.Click("NextStage");
    play.Host.Frames(20);
    Assert.True(play.Engine.GameTimePlaying());
    Assert.Equal(3, GameView.GetInstance().Stage);
    Assert.Equal("Stage 3", play.Label("Stage-Label"));
  }

  [Fact]
  public void ScoreReachingTheTargetShowsStageCompleteUntilANewGame()
  {
    Play play = Play.Started(1);
    Assert.Equal("Target 3", play.Label("Target-Label"));
    // Breaking the three-cell column group at (1, 2) scores 3, which is the target.
    play.Group(5, 0, 2, 1, 2, 2, 2);
    play.Group(3, 1, 4, 2, 4, 3, 4);
    play.Tap(1, 2);
    play.Host.Frames(40);

    Assert.Equal("3", play.Label("Score-Label"));
    Assert.Contains("StageComplete-Panel", play.Host.Show());

    // A new start hides the StageComplete panel.
    play.Host.Run("start 1");
    play.Host.Frames(60);
    Assert.DoesNotContain("StageComplete-Panel", play.Host.Show());
  }
}
