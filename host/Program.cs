using System;
using UnityEngine;

/// <summary>
/// Reads the player's commands from standard input, one a line, and plays them in real time.
/// "--log" writes the game's own log to standard error.
/// </summary>
public static class Program
{
  public static void Main(string[] args)
  {
    if (Array.IndexOf(args, "--log") >= 0)
      Engine.log = Console.Error;
    GameHost host = new GameHost(Console.Out);
    host.RealTime = true;
    string line;
    while ((line = Console.ReadLine()) != null)
    {
      try
      {
        if (!host.Run(line))
          break;
      }
      catch (Exception e)
      {
        Console.WriteLine("error: " + e);
      }
    }
  }
}
