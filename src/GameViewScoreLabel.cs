/*
 * Each frame writes GameView's current score into its UILabel as digits.
 */
using UnityEngine;

public class GameViewScoreLabel : MonoBehaviour {
	private UILabel _label;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = (string.Empty) + GameView.GetInstance().Score.ToString();
	}
}
