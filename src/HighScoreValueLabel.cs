/*
 * Each frame shows UserManager's stored high score as text on its UILabel.
 */
using UnityEngine;

public class HighScoreValueLabel : MonoBehaviour {
	private UILabel _label;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = UserManager.GetInstance().GetHighScore().ToString();
	}
}
