/*
 * Holds the interface camera the host assigns, reachable through an instance registered in Start.
 */
using UnityEngine;

public class MyUIRoot : MonoBehaviour {
	private static MyUIRoot _instance;

	public Camera uiCamera;

	void Start () {
		_instance = this;
	}

	public static MyUIRoot GetInstance(){
		return _instance;
	}

	public Camera GetUICamera(){
		return uiCamera;
	}
}
