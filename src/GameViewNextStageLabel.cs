/*
 * Each frame shows "Stage" with GameView.Stage + 1, and hides the sibling LevelComplete-Label
 * (alpha 0) only while that text reads "Stage 1".
 */
using System;
using UnityEngine;

public class GameViewNextStageLabel : MonoBehaviour {
	UILabel _label;
	
	UILabel _stageCompleteLabel;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
		_stageCompleteLabel = transform.parent.FindChild("LevelComplete-Label").GetComponent(typeof(UILabel)) as UILabel; 
	}
	
	void Update () {
		_label.text = "Stage " + (GameView.GetInstance().Stage + 1).ToString();
		
		if(_label.text.Equals("Stage 1"))
		{
			_stageCompleteLabel.alpha = 0;
		}
		else
		{
			_stageCompleteLabel.alpha = 1;
		}
	}
}
