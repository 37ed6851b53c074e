using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A scene as the start builds it, with the moves a test makes on it.
/// </summary>
public class Play
{
  public readonly GameHost Host = new GameHost(TextWriter.Null);

  public GameEngine Engine
  {
    get { return Host.Engine; }
  }

  public static StageManager Stage
  {
    get { return StageManager.GetInstance(); }
  }

  public static UserManager User
  {
    get { return UserManager.GetInstance(); }
  }

  public static Play Started(int stage)
  {
    Play play = new Play();
    play.Host.Run("start " + stage);
    play.Host.Frames(60);
    play.Settle();
    return play;
  }

  /// <summary>
  /// True while the board is dealt or a cube moves, falls or breaks.
  /// </summary>
  public bool Busy()
  {
    if ((int)typeof(GameEngine).GetField("_gameState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Engine) == 1)
      return true;
    foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameCube)))
    {
      GameCube cube = (GameCube)o;
      if (cube.IsMoving() || cube.IsFalling() || cube.IsDestroying())
        return true;
    }
    return false;
  }

  public void Settle()
  {
    Host.Frames(3);
    for (int i = 0; i < 600 && Busy(); i++)
      Host.Frame();
  }

  public GameCube Cube(int row, int col)
  {
    GameObject go = Host.CubeAt(row, col);
    return go == null ? null : go.GetComponent(typeof(GameCube)) as GameCube;
  }

  public string Cell(int row, int col)
  {
    return Host.CellText(row, col);
  }

  /// <summary>
  /// Gives the cube on a cell another type, in the cube and in the engine's board alike.
  /// </summary>
  public void SetType(int row, int col, int type)
  {
    Cube(row, col).SetCubeType(type);
    int[,] data = (int[,])typeof(GameEngine).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Engine);
    data[row, col] = type;
  }

  /// <summary>
  /// Makes the cells one group of a type: no cube beside it is of that type.
  /// </summary>
  public void Group(int type, params int[] cells)
  {
    for (int i = 0; i < cells.Length; i += 2)
      SetType(cells[i], cells[i + 1], type);
    for (int i = 0; i < cells.Length; i += 2)
    {
      foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
      {
        GameCube beside = Cube(cells[i] + d[0], cells[i + 1] + d[1]);
        if (beside != null && beside.GetCubeType() == type && !InGroup(cells, beside))
          SetType(beside.GetCOX(), beside.GetCOY(), type % 5 + 1);
      }
    }
  }

  static bool InGroup(int[] cells, GameCube cube)
  {
    for (int i = 0; i < cells.Length; i += 2)
    {
      if (cells[i] == cube.GetCOX() && cells[i + 1] == cube.GetCOY())
        return true;
    }
    return false;
  }

  /// <summary>
  /// Gives every cube a type unlike its neighbours'.
  /// </summary>
  public void NoGroups()
  {
    for (int row = 0; row < Engine.row; row++)
    {
      for (int col = 0; col < Engine.colum; col++)
      {
        if (Cube(row, col) != null)
          SetType(row, col, 1 + (row + 2 * col) % 5);
      }
    }
  }

  public void Tap(int row, int col)
  {
    Host.Touch(row, col);
    Settle();
  }

  public string Label(string name)
  {
    foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
    {
      UILabel label = (UILabel)o;
      if (label.name == name)
        return label.text;
    }
    return null;
  }

  public AudioSource Channel(string name)
  {
    return typeof(SoundTool).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) as AudioSource;
  }

  public string Playing(string channel)
  {
    AudioSource source = Channel(channel);
    return source != null && source.isPlaying ? source.clip.name : null;
  }
}
