/*
 * Spawns short-lived floating text from one prefab. Each call instantiates a copy, parents it,
 * sets its scale and its local position at z -2, and writes the message into the child named
 * textLabel. Start registers the instance that GetInstance returns, so calls made before Start get
 * null. DisplayTextAt also colours the label and picks its font from the message's first
 * character.
 */
using UnityEngine;

public class FloatingTextManager : MonoBehaviour {
	public GameObject floatingTextPrefab;

	public UIFont _numberFont;
	public UIFont _messageFont;

	/// <summary>
	/// Holds only the most recently spawned text; each call overwrites it and leaves the earlier
	/// copy alone.
	/// </summary>
	private GameObject _currentText;
	private static FloatingTextManager _instance;
	
	// Use this for initialization
	void Start () {
		_instance = this;
	}
	
	public static FloatingTextManager GetInstance(){
		return _instance;
	}
	
	public void DisplayText(string message){
		_currentText = Instantiate (floatingTextPrefab) as GameObject;
		// Parented to MyUIRoot's UI camera, so local 0,0 sits at that camera's origin.
		_currentText.transform.parent = MyUIRoot.GetInstance().GetUICamera().transform;
		_currentText.transform.localScale = new Vector3 (1f,1f,1f);
		_currentText.transform.localPosition = new Vector3 (0f,0f,-2f);
		
		FloatingText colScript = _currentText.GetComponent(typeof(FloatingText)) as FloatingText;
		colScript.SetXStep(1.0f);
		
		var labelScript = _currentText.transform.FindChild("textLabel").GetComponent(typeof(UILabel)) as UILabel;
		labelScript.text = message;
	}

	public void DisplayTextAt(Transform parent, float x, float y, string message, float scale, float floatSpeed){
		_currentText = Instantiate (floatingTextPrefab) as GameObject;
		_currentText.transform.parent = parent;
		_currentText.transform.localScale = new Vector3 (scale,scale,scale);
		_currentText.transform.localPosition = new Vector3 (x,y,-2f);
		
		FloatingText colScript = _currentText.GetComponent(typeof(FloatingText)) as FloatingText;
		colScript.SetXStep(floatSpeed);
		
		var labelScript = _currentText.transform.FindChild("textLabel").GetComponent(typeof(UILabel)) as UILabel;
		labelScript.text = message;
		
		// A leading + gives green and the number font, a leading - gives red and the number font,
		// and anything else gives yellow and the message font. MakePixelPerfect runs after the
		// font change so the label is resized for the new font. The message must not be null,
		// because StartsWith throws on null.
		if (message.StartsWith("+")){
			labelScript.color = new Color(0,1,0,1);
			labelScript.font = _numberFont;
			labelScript.MakePixelPerfect();
		}else if (message.StartsWith("-")){
			labelScript.color = new Color(1,0,0,1);
			labelScript.font = _numberFont;
			labelScript.MakePixelPerfect();
		}else{
			labelScript.color = new Color(1,1,0,1);
			labelScript.font = _messageFont;
			labelScript.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Same as the overload above, but SetXStep is never called, so the spawned FloatingText keeps
	/// whatever step the prefab holds.
	/// </summary>
	public void DisplayTextAt(Transform parent, float x, float y, string message){
		_currentText = Instantiate (floatingTextPrefab) as GameObject;
		_currentText.transform.parent = parent;
		_currentText.transform.localScale = new Vector3 (1f,1f,1f);
		_currentText.transform.localPosition = new Vector3 (x,y,-2f);
		
		var labelScript = _currentText.transform.FindChild("textLabel").GetComponent(typeof(UILabel)) as UILabel;
		labelScript.text = message;

		if (message.StartsWith("+")){
			labelScript.color = new Color(0,1,0,1);
			labelScript.font = _numberFont;
			labelScript.MakePixelPerfect();
		}else if (message.StartsWith("-")){
			labelScript.color = new Color(1,0,0,1);
			labelScript.font = _numberFont;
			labelScript.MakePixelPerfect();
		}else{
			labelScript.color = new Color(1,1,0,1);
			labelScript.font = _messageFont;
			labelScript.MakePixelPerfect();
		}
	}
}
