/*
 * Rewrites its UILabel every frame as "Combo " plus ComboManager's current count.
 */
using UnityEngine;

public class GameViewComboLabel : MonoBehaviour {
	UILabel _label;
	
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	void Update () {
		_label.text = "Combo " + ComboManager.GetInstance().GetCombo().ToString();
	}
}
