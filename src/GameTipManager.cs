/*
 * Lazily created singleton, not attached to any GameObject, that returns a random localized tip.
 * It picks a string id from 60 to 88 (Range excludes 89) and trims the result.
 */
using UnityEngine;
using System;


public class GameTipManager {
	private static GameTipManager _instance;

	private GameTipManager(){

	}

	public static GameTipManager GetInstance(){
		if (_instance == null){
			_instance = new GameTipManager();
		}
		return _instance;
	}

	public string GetRandomTip(){
		int stringId = UnityEngine.Random.Range(60, 89);

		return LangManager.GetInstance().GetString(stringId).Trim();
	}
	
}
