/*
 * Caches its UILabel at Start; Update leaves the text unchanged.
 */
using UnityEngine;

public class GameViewNextTargetLabel : MonoBehaviour {
	private UILabel _label;
	
	void Start () {
		_label = transform.GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
	}
}
