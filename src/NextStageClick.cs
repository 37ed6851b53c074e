/*
 * A click advances only while the game timer is stopped; SetStage labels the panel as group and
 * sub-stage.
 */
using UnityEngine;

public class NextStageClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	private void OnClick(){
		if (GameEngine.GetInstance().GameTimePlaying()){
			return;
		}
		GameView.GetInstance().NextStage();
	}
	
	public void SetStage(int stage){
		var label = transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel;
		int cityNumPerStage = MapPanel.GetInstance().CityNumPerStage;
		// With 5 per group, stage 7 gives 6/5+1 = 2 and 7%5 = 2, so "Stage 2-2". Stage 10 gives
		// sub 0, which becomes 5, so "Stage 2-5".
		int mainStage = (stage - 1) / cityNumPerStage + 1;
		int subStage = stage % cityNumPerStage;

		if (subStage == 0)
		{
			subStage = cityNumPerStage;
		}

		label.text = "Stage " + mainStage + "-" + subStage;
	}
}
