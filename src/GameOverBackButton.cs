using UnityEngine;

public class GameOverBackButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnClick(){
		// Clicks are ignored while the game over panel is inactive.
		if (!transform.parent.gameObject.active){
			return;
		}
		GameView.GetInstance().BackMainMenu();
		MusicManager.GetInstance().PlayBGM(MusicManager.BGM_CLIP_MAINMENU, 100);
	}
}
