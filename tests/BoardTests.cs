/*
 * Plays stages through the Play helper, whose Host runs engine frames and feeds in touches,
 * swipes, keys and clicks; the tests then check the board by cube identity and by Cell strings. A
 * Cell string has two parts split by '/'. The tests read what follows the '/' ('G', '.', 'S1',
 * 'S2') and prefixes of what comes before it, such as a cube's type followed by 'x' and a count of
 * layers. Each test starts a fresh play with Play.Started and a stage number. It then places cubes
 * with Group, which takes one value and then row and column pairs, before tapping or swiping.
 */
using UnityEngine;
using Xunit;

public class BoardTests
{
  [Fact]
  public void TappedGroupBreaksToGoldAndCubesAboveFall()
  {
    Play play = Play.Started(1);
    play.Group(1, 0, 2, 1, 2, 2, 2);
    play.Group(3, 1, 4, 2, 4, 3, 4);
    GameCube above = play.Cube(3, 2);

    play.Host.Touch(1, 2);
    play.Host.Frames(3);
    // A longer delay asked for once the break's effect has shown changes nothing.
    play.Cube(0, 2).DestroyMe(5);
    play.Settle();

    Assert.Equal("G", play.Cell(0, 2).Split('/')[1]);
    Assert.Equal("G", play.Cell(1, 2).Split('/')[1]);
    Assert.Equal("G", play.Cell(2, 2).Split('/')[1]);
    // Rows count up from the bottom. The cube from row 3 drops three rows into row 0 because all
    // three cells below it broke.
    Assert.Same(above, play.Cube(0, 2));
    for (int row = 1; row < 4; row++)
      Assert.NotNull(play.Cube(row, 2));
  }

  [Fact]
  public void StoneLosesAHitForEachBreakBesideItThenItsCellFillsFromAbove()
  {
    Play play = Play.Started(2);
    Assert.Equal("-/S2", play.Cell(2, 2));

    play.Group(1, 3, 1, 3, 2, 3, 3);
    play.Tap(3, 2);
    // The break in row 3 touches the stone from above and takes one hit off it; the second break,
    // in row 1, touches it from below.
    Assert.Equal("-/S1", play.Cell(2, 2));

    play.Group(1, 1, 1, 1, 2, 1, 3);
    play.Tap(1, 2);
    Assert.EndsWith("/.", play.Cell(2, 2));
    Assert.NotNull(play.Cube(2, 2));
    // Stage 2 starts with two stones, as CheckLeftsCountsStonesFirstThenBlocks asserts, so one is
    // left.
    Assert.Equal(1, Play.Stage.GetStonesNum());
  }

  [Fact]
  public void ChainedCubeLosesOneLayerPerBreakAndStays()
  {
    Play play = Play.Started(4);
    GameCube chained = play.Cube(5, 3);
    Assert.StartsWith(chained.GetCubeType() + "x3", play.Cell(5, 3));

    foreach (string expected in new[] { "x2", "x1", "/." })
    {
      play.Group(2, 5, 2, 5, 3, 5, 4);
      play.Group(4, 0, 0, 0, 1, 0, 2);
      play.Tap(5, 2);
      Assert.Same(chained, play.Cube(5, 3));
      // The chained cube has type 2, and its layers count down from 3. After the third break the
      // cell reads '2/.', with no layer left and no gold yet; the fourth break below then makes
      // gold and takes the cube away.
      Assert.Equal("2" + expected, play.Cell(5, 3).Substring(0, 1 + expected.Length));
    }

    play.Group(2, 5, 2, 5, 3, 5, 4);
    play.Tap(5, 2);
    Assert.EndsWith("/G", play.Cell(5, 3));
    Assert.NotSame(chained, play.Cube(5, 3));
  }

  [Fact]
  public void TapOnALoneCubeShakesTheBoardAndCostsThreeSeconds()
  {
    Play play = Play.Started(1);
    play.Group(1, 0, 2);
    GameCube lone = play.Cube(0, 2);

    play.Host.Touch(0, 2);
    play.Host.Frame();

    // A nonzero x offset of the game panel, one frame after the tap, is the shake under way.
    Assert.NotEqual(0f, play.Host.GamePanel.transform.localPosition.x);
    Assert.Contains("textLabel: Wrong Click, - 3 second", play.Host.Show());
    Assert.Equal("seWrongClick", play.Playing("sourceHumanVoice1"));
    Assert.Equal("4 : 57", play.Label("Time-Label"));
    Assert.Same(lone, play.Cube(0, 2));
    Assert.EndsWith("/.", play.Cell(0, 2));
  }

  [Fact]
  public void SwipeMovesACubeIntoTheEmptyCellBesideItButNotAChainedOne()
  {
    Play play = Play.Started(2);
    // A hole stands above (4, 1): after the break nothing falls into (3, 1).
    play.Group(3, 3, 0, 3, 1, 3, 2);
    play.Group(4, 7, 4, 7, 5, 7, 6);
    play.Tap(3, 1);
    Assert.Null(play.Cube(3, 1));

    GameCube moving = play.Cube(3, 0);
    play.Host.Run("swipe 3 0 right");
    play.Settle();
    Assert.Same(moving, play.Cube(3, 1));

    play = Play.Started(3);
    play.Group(3, 4, 1, 4, 2, 4, 3);
    play.Group(4, 0, 4, 0, 5, 0, 6);
    play.Tap(4, 2);
    Assert.Null(play.Cube(4, 2));
    GameCube chained = play.Cube(5, 2);
    play.Host.Run("swipe 5 2 down");
    play.Settle();
    // The chained cube stays at (5, 2) and the emptied cell below it stays empty.
    Assert.Same(chained, play.Cube(5, 2));
    Assert.Null(play.Cube(4, 2));
  }

  [Fact]
  public void BoardWithNoGroupLeftIsDealtAgainAndTheGoldStays()
  {
    Play play = Play.Started(1);
    play.Group(4, 3, 2, 3, 3, 3, 4);
    play.Tap(3, 3);
    play.NoGroups();
    GameCube old = play.Cube(0, 2);

    // The arrival of a cube is when the engine looks for a group.
    play.Engine.CubeAtPosition(0, 2, old.GetCubeType(), old.gameObject);
    play.Settle();

    Assert.True(old == null);
    Assert.NotNull(play.Cube(0, 2));
    Assert.Equal(11, Object.FindObjectsOfType(typeof(GameCube)).Length);
    Assert.EndsWith("/G", play.Cell(3, 3));
  }

  [Fact]
  public void TutorialPointerShowsWhileAStageOneGamePlaysOnly()
  {
    Play play = Play.Started(1);
    Assert.True(play.Host.Pointer.activeInHierarchy);
    play.Group(5, 2, 2, 2, 3, 2, 4);
    play.Host.Touch(2, 3);
    Assert.StartsWith("tutorial pointer: at row 1 col 3", Line(play.Host.Show(), "tutorial"));
    play.Host.Frames(5);
    Assert.StartsWith("tutorial pointer: at row 2 col", Line(play.Host.Show(), "tutorial"));

    // Escape and then Menu leave the game; the pointer must stay hidden there and also in a stage
    // 2 game.
    play.Host.Escape();
    play.Host.Frames(90);
    play.Host.Click("Menu");
    play.Host.Frames(60);
    Assert.Equal("tutorial pointer: hidden", Line(play.Host.Show(), "tutorial").TrimEnd());

    play.Host.Run("start 2");
    play.Host.Frames(60);
    play.Settle();
    play.Group(5, 0, 0, 1, 0, 2, 0);
    play.Tap(1, 0);
    Assert.Equal("tutorial pointer: hidden", Line(play.Host.Show(), "tutorial").TrimEnd());
  }

  [Fact]
  public void CheckLeftsCountsStonesFirstThenBlocks()
  {
    Play play = Play.Started(2);
    Assert.Equal(2, Play.Stage.GetStonesNum());
    // CheckLefts is repeated, at most 100 times, until the third voice channel holds the
    // announcement under test; the second channel then holds the spoken count.
    for (int i = 0; i < 100 && play.Channel("sourceHumanVoice3").clip.name != "seStonesLeft"; i++)
      play.Engine.CheckLefts();
    Assert.Equal("seTwo", play.Channel("sourceHumanVoice2").clip.name);

    play = Play.Started(1);
    Play.Stage.SetBackgroundBlank(1, 3);
    for (int row = 1; row < 4; row++)
    {
      for (int col = 2; col < 5; col++)
        Play.Stage.SetBackgroundGold(row, col);
    }
    Play.Stage.SetBackgroundGold(0, 2);
    Play.Stage.SetBackgroundGold(0, 3);
    for (int i = 0; i < 100 && play.Channel("sourceHumanVoice3").clip.name != "seBlockLeft"; i++)
      play.Engine.CheckLefts();
    Assert.Equal("seOne", play.Channel("sourceHumanVoice2").clip.name);
  }

  /// <summary>
  /// Returns the first line that begins with start, or null when no line does, and a null makes the
  /// Assert.StartsWith that uses it fail.
  /// </summary>
  static string Line(string text, string start)
  {
    foreach (string line in text.Split('\n'))
    {
      if (line.StartsWith(start))
        return line;
    }
    return null;
  }
}
