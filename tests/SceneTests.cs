/*
 * Checks that starting stage 1 puts a cube on every cell that is not a wall and none on walls, 11
 * cubes in all, with the stage and clock labels set.
 */
using Xunit;

public class SceneTests
{
  [Fact]
  public void StartFillsStageOnesLayoutWithCubes()
  {
    Play play = Play.Started(1);

    for (int row = 0; row < play.Engine.row; row++)
    {
      for (int col = 0; col < play.Engine.colum; col++)
      {
        bool wall = Play.Stage.BackgroundBlockWall(row, col);
        Assert.Equal(wall, play.Cube(row, col) == null);
      }
    }
    Assert.Equal(11, UnityEngine.Object.FindObjectsOfType(typeof(GameCube)).Length);
    Assert.Equal("Stage 1-1", play.Label("Label"));
    Assert.StartsWith("5 : 00", play.Label("Time-Label"));
  }
}
