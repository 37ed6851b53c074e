using System;
using UnityEngine;

public class NewHighScoreOKButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	private void OnClick(){
		var uiInput = transform.parent.FindChild("Input").GetComponent(typeof(UIInput)) as UIInput;
		
		// An empty name is saved as "HIGH SCORE"; other text, even blanks, is saved as typed.
		if (uiInput.text.Equals(string.Empty)){
			GameView.GetInstance().NewScoreInputComplete("HIGH SCORE");
		}else{
		
			GameView.GetInstance().NewScoreInputComplete(uiInput.text);
		}
	}
}
