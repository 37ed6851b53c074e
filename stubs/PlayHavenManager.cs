// Stand-in for the PlayHaven ad service's manager (not the service): it takes a content request,
// writes it to the log and shows nothing.
using UnityEngine;

public class PlayHavenManager
{
  static PlayHavenManager _instance;

  public static PlayHavenManager instance
  {
    get
    {
      if (_instance == null)
        _instance = new PlayHavenManager();
      return _instance;
    }
  }

  public void ContentRequest(string placement, bool showsOverlayImmediately)
  {
    Debug.Log("PlayHavenManager stand-in: content request '" + placement + "', nothing shown");
  }
}
