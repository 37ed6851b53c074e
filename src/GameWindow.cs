/*
 * Registers itself in Start, so GetInstance returns null until Start has run.
 */
using UnityEngine;

public class GameWindow : MonoBehaviour {
	private static GameWindow _instance;

	// Use this for initialization
	void Start () {
		_instance = this;
	}

	public static GameWindow GetInstance(){
		return _instance;
	}
	
	public void DisplaySystemMenuPanel(bool flag){
	}
}
