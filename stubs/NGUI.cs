// Stand-in for the NGUI interface kit (not the kit): the widgets the game's scripts write to and
// the button that sends a message on click. Nothing is drawn; a widget keeps what it was given.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
  public Color color = new Color(1, 1, 1, 1);
  public int depth;

  public float alpha
  {
    get { return color.a; }
    set { color = new Color(color.r, color.g, color.b, value); }
  }

  public void MarkAsChanged()
  {
  }

  public void MakePixelPerfect()
  {
  }
}

public class UILabel : UIWidget
{
  public string text = string.Empty;
  public UIFont font;
}

public class UISprite : UIWidget
{
  public string spriteName = string.Empty;
}

public class UIFilledSprite : UISprite
{
  public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
  public string normalSprite;
  public string hoverSprite;
  public string pressedSprite;
}

public class UIInput : MonoBehaviour
{
  public string text = string.Empty;
}

public class UIFont : MonoBehaviour
{
}

/// <summary>
/// On click it sends functionName to target, or to its own object when no target is set.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
  public GameObject target;
  public string functionName;

  void OnClick()
  {
    (target != null ? target : gameObject).SendMessage(functionName, gameObject);
  }
}
