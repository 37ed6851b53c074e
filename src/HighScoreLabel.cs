/*
 * Each frame copies UserManager's stored user name, set by NewScoreInputComplete, into its label.
 */
using UnityEngine;

public class HighScoreLabel : MonoBehaviour {
	private UILabel _label;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = UserManager.GetInstance().GetUserName();
	}
}
