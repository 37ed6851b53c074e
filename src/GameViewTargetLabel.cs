/*
 * Each frame shows "Target " plus GameView.Target on its UILabel.
 */
using UnityEngine;

public class GameViewTargetLabel : MonoBehaviour {

	private UILabel _label;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Target " + GameView.GetInstance().Target.ToString();
	}
}
