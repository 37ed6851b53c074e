/*
 * A single window that ShowMessage fills and activates, Hide deactivates, and IsMessageWindowOn
 * reports through the object's own active flag; GetInstance finds it once Start has run.
 */
using UnityEngine;

/// <summary>
/// A window with a title and a text over every view; it starts hidden.
/// </summary>
public class MessageWindow : MonoBehaviour {
	public const int MESSAGE_WINDOW_BUTTON_OK = 0;
	public const int MESSAGE_WINDOW_BUTTON_QUITGAME = 1;

	private static MessageWindow _instance;

	private UILabel _titleLabel;
	private UILabel _textLabel;

	void Start () {
		// GetInstance returns null until this Start has run.
		_instance = this;
		_titleLabel = transform.FindChild("Title-Label").GetComponent(typeof(UILabel)) as UILabel;
		_textLabel = transform.FindChild("Text-Label").GetComponent(typeof(UILabel)) as UILabel;
		Hide();
	}

	public static MessageWindow GetInstance(){
		return _instance;
	}

	public void ShowMessage(string title, string text, int buttons){
		_titleLabel.text = title;
		_textLabel.text = text;
		gameObject.active = true;
	}

	public void ShowWarning(string text){
		ShowMessage(string.Empty, text, MESSAGE_WINDOW_BUTTON_OK);
	}

	public void Hide(){
		gameObject.active = false;
	}

	public bool IsMessageWindowOn(){
		// Reads only this object's own active flag, not whether its parents are active.
		return gameObject.active;
	}
}
