// Stand-in for the ad banner service (not the service): no banner is shown; DisableAd writes to
// the log that ads are off.
using UnityEngine;

public class AdBannerManager
{
  static AdBannerManager _instance;

  public static AdBannerManager GetInstance()
  {
    if (_instance == null)
      _instance = new AdBannerManager();
    return _instance;
  }

  public void DisableAd()
  {
    Debug.Log("AdBannerManager stand-in: ads disabled");
  }
}
