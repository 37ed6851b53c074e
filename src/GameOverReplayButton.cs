using UnityEngine;

public class GameOverReplayButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnClick(){
		// Clicks are ignored while the parent panel is inactive.
		if (!transform.parent.gameObject.active){
			return;
		}

		GameView.GetInstance().Replay();
	
	}
}
