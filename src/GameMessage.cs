/*
 * Shows status text on one label and refills it with random tips. ShowMessage restores full
 * opacity and restarts the frame count. Update then holds the text for 81 frames and lowers alpha
 * by 0.01 per frame.
 */
using System;
using UnityEngine;

public class GameMessage : MonoBehaviour {
	private static GameMessage _instance;

	UILabel _label;

	private int _frameIndex;

	// Use this for initialization
	void Start () {
		_instance = this;

		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	// Update is called once per frame
	void Update () {
		if (_frameIndex > 80){
			if (_label.alpha > 0){
				_label.alpha -= 0.01f;
			}else{
				// Once the label has faded, each frame has a 1 in 300 chance (Range gives 0 to
				// 299) of showing a new tip.
				if(HitRandom())
				{
					ShowMessage(GameTipManager.GetInstance().GetRandomTip());
				}
			}
		}else{
			_frameIndex ++;
		}
	}
	
	private bool HitRandom()
	{
		if(UnityEngine.Random.Range(0, 300) == 5)
		{
			return true;
		}
		
		return false;
	}
	
	public static GameMessage GetInstance(){
		return _instance;
	}
	
	public void ShowMessage(string s){
		if (_label == null){
			return;			
		}

		_label.alpha = 1;
		_frameIndex = 0;

		_label.text = s;
		
	}
	
	public void Clear(){
		if (_label == null){
			return;
		}
		_label.text = string.Empty;
	}
}
