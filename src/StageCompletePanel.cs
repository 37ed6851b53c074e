using UnityEngine;

/// <summary>
/// Shown once the score reaches the stage's target.
/// </summary>
public class StageCompletePanel : MonoBehaviour {
	private static StageCompletePanel _instance;

	void Start () {
		_instance = this;
		Show(false);
	}

	public static StageCompletePanel GetInstance(){
		return _instance;
	}

	public void Show(bool show){
		gameObject.active = show;
	}
}
