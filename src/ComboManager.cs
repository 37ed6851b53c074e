/*
 * A lazily created single instance holding a combo count; Wrong resets it to zero, and GetCombo
 * reads it.
 */
using UnityEngine;

public class ComboManager {
	private static ComboManager _instance;

	private int _combo;

	public static ComboManager GetInstance(){
		if (_instance == null){
			_instance = new ComboManager();
		}
		return _instance;
	}

	public int GetCombo(){
		return _combo;
	}

	public void Wrong(){
		_combo = 0;
	}
}
