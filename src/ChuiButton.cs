using UnityEngine;

public class ChuiButton : MonoBehaviour {

	private void OnClick(){
		// The hammer only works during timed play, with coins for one strike.
		if (!GameEngine.GetInstance().GameTimePlaying()){
			Debug.Log("ChuiButton OnClick   but not playing");
			return;
		}

		if(UserManager.GetInstance().Corns < UserManager.GetInstance().CHUI_COST_CORNS)
		{
			MessageWindow.GetInstance().ShowMessage(string.Empty, "Not enough gold coins!!! get more???", 5);
			return;
		}

		GameEngine.GetInstance().ChuiMode = true;
	}
}
