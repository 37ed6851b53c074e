/*
 * Xunit tests for the coin-priced Hint and Hammer tools, driven through Play's host by button
 * clicks and board touches. A fresh play holds 150 coins, and the asserted balances fix a hint at
 * 50 and a hammer strike at 100. Neither tool takes coins when it is refused.
 */
using UnityEngine;
using Xunit;

public class CoinTests
{
  [Fact]
  public void HintMarksATappableGroupForItsCost()
  {
    Play play = Play.Started(2);

    play.Host.Click("Hint");

    // 150 less the 50 a hint costs.
    Assert.Equal(100, Play.User.Corns);
    int marked = 0;
    int type = 0;
    for (int row = 0; row < 8; row++)
    {
      for (int col = 0; col < 7; col++)
      {
        // A hint marks its cells with an asterisk in the cell text. Each marked cube must share
        // the type of the one found before it, so all marked cubes belong to one group.
        if (!play.Cell(row, col).Contains("*"))
          continue;
        marked++;
        Assert.True(type == 0 || type == play.Cube(row, col).GetCubeType());
        type = play.Cube(row, col).GetCubeType();
      }
    }
    Assert.True(marked >= 3);
    Assert.Equal("seMagicOrig", play.Playing("sourceSE3"));
  }

  [Fact]
  public void HintAndHammerNeedCoinsAndARunningGame()
  {
    Play play = new Play();
    // Without the settling frames the game is not yet running, so both clicks below are refused
    // and cost nothing.
    play.Host.Run("start 1");
    play.Host.Click("Hint");
    play.Host.Click("Hammer");
    Assert.Equal(150, Play.User.Corns);
    Assert.False(play.Engine.ChuiMode);
    Assert.False(MessageWindow.GetInstance().IsMessageWindowOn());

    play.Host.Frames(60);
    play.Settle();
    // 150 - 110 leaves 40, which is under the 50 a hint costs.
    Play.User.UseCorns(110);
    play.Host.Click("Hint");
    Assert.Equal(40, Play.User.Corns);
    Assert.Contains("Text-Label: Not enough gold coins!!! get more???", play.Host.Show());
    Assert.DoesNotContain("*", play.Host.Board());

    play.Host.Escape();
    Assert.False(MessageWindow.GetInstance().IsMessageWindowOn());
    Assert.Equal("buttonClick", play.Playing("sourceSE2"));

    play.Host.Click("Hammer");
    Assert.False(play.Engine.ChuiMode);
    Assert.True(MessageWindow.GetInstance().IsMessageWindowOn());
  }

  [Fact]
  public void HammerAimsThenStrikesACubeForItsCost()
  {
    Play play = Play.Started(2);
    play.Host.Click("Hammer");
    Assert.True(play.Engine.ChuiMode);

    // The first touch only places the marker. Coins are taken on the second touch at the same
    // cell.
    play.Host.Touch(5, 3);
    Assert.Contains("hammer: on, marker at row 5 col 3", play.Host.Show());
    Assert.Equal(150, Play.User.Corns);
    play.Host.Touch(5, 3);
    play.Settle();

    // 150 - 100 for the strike.
    Assert.Equal(50, Play.User.Corns);
    Assert.Contains("hammer: off, marker off the board", play.Host.Show());
    Assert.EndsWith("/G", play.Cell(5, 3));
    Assert.NotNull(play.Cube(5, 3));
  }

  [Fact]
  public void HammerTakesAChainLayerAStoneHitOrGildsAnEmptyCell()
  {
    Play play = Play.Started(3);
    Play.User.AddCorns(1000);

    Strike(play, 3, 1);
    // Substring(1) skips the first character of the cell text and compares the rest.
    Assert.Equal("x1/.", play.Cell(3, 1).Substring(1));

    play = Play.Started(2);
    Play.User.AddCorns(1000);
    Strike(play, 2, 2);
    Assert.Equal("-/S1", play.Cell(2, 2));
    Strike(play, 2, 2);
    Assert.EndsWith("/.", play.Cell(2, 2));
    Assert.NotNull(play.Cube(2, 2));

    // Under the hole at (4, 1) nothing falls into the cells that a break empties.
    play.Group(2, 0, 1, 1, 1, 2, 1);
    play.Group(4, 7, 4, 7, 5, 7, 6);
    play.Tap(1, 1);
    Assert.Equal("-/.", play.Cell(3, 1));
    Strike(play, 3, 1);
    Assert.Equal("-/G", play.Cell(3, 1));
    // A gold cell has nothing left for the hammer and costs nothing.
    Strike(play, 3, 1);
    // 1150 is the 150 of the second start plus the 1000 added to it. Three strikes were charged:
    // the stone twice and the empty cell once.
    Assert.Equal(1150 - 3 * 100, Play.User.Corns);
  }

  static void Strike(Play play, int row, int col)
  {
    // Click, aim, strike, then settle, which is one full hammer use.
    play.Host.Click("Hammer");
    play.Host.Touch(row, col);
    play.Host.Touch(row, col);
    play.Settle();
  }
}
