/*
 * Each frame shows "Stage " plus GameView.Stage as stored, without adding one.
 */
using UnityEngine;

public class GameViewStageLabel : MonoBehaviour {
	private UILabel _label;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Stage " + GameView.GetInstance().Stage.ToString();
	}
}
