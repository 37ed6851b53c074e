using UnityEngine;

/// <summary>
/// The stage map: cities in groups of CityNumPerStage, the current one named on its label.
/// </summary>
public class MapPanel : MonoBehaviour {
	private static MapPanel _instance;

	public int CityNumPerStage = 5;

	private UILabel _stageLabel;

	void Start () {
		_instance = this;
		_stageLabel = transform.FindChild("Map-Label").GetComponent(typeof(UILabel)) as UILabel;
	}

	public static MapPanel GetInstance(){
		return _instance;
	}

	public void GoStage(int stage){
		_stageLabel.text = "Stage " + stage;
	}
}
