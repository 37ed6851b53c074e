// Stand-in for the in-app billing connection (not the store): it answers unpaid. Nothing in it
// ever reports a purchase; only a test's own call of GameEngine.PurchaseCorns does.
public class IAPConnection
{
  static IAPConnection _instance;

  public static IAPConnection GetInstance()
  {
    if (_instance == null)
      _instance = new IAPConnection();
    return _instance;
  }

  public bool Purchasing { get; set; }
}
