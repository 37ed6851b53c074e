/*
 * Tapping it does nothing unless the game timer is running. If coins fall below HINT_COST_CORNS,
 * it shows a message instead. Otherwise it plays a sound and shows a hint, and only then deducts
 * the cost.
 */
using UnityEngine;

public class HintButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	private void OnClick(){
		if (!GameEngine.GetInstance().GameTimePlaying()){
			Debug.Log("ChuiButton OnClick   but not playing");
			return;
		}
		
		if(UserManager.GetInstance().Corns < UserManager.GetInstance().HINT_COST_CORNS)
		{
			MessageWindow.GetInstance().ShowMessage(string.Empty, "Not enough gold coins!!! get more???", 5);
			return;
		}

			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_MGIC_ORIG, 100, 3);
		GameEngine.GetInstance().ShowHintEx();
		
		UserManager.GetInstance().UseCorns(UserManager.GetInstance().HINT_COST_CORNS);
	}
}
