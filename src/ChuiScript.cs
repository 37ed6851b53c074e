using UnityEngine;

/// <summary>
/// The hammer's aiming marker; the engine and the cells move it.
/// </summary>
public class ChuiScript : MonoBehaviour {
	private static ChuiScript _instance;

	void Start () {
		_instance = this;
	}

	public static ChuiScript GetInstance(){
		return _instance;
	}
}
