using UnityEngine;

/// <summary>
/// Flies from a broken cube to the score label and adds its score there.
/// </summary>
public class ScoreBulet : MonoBehaviour {
	public float flyTime = 0.5f;

	private int _score;

	void Start () {
		GameViewScoreLabel scoreLabel = FindObjectOfType(typeof(GameViewScoreLabel)) as GameViewScoreLabel;
		iTween.MoveTo(gameObject, iTween.Hash("position", scoreLabel.transform.position,
											   "time", flyTime,
											   "onComplete", "OnArrive",
											   "onCompleteTarget", gameObject));
	}

	public void SetScore(int score){
		_score = score;
	}

	void OnArrive(){
		GameView.GetInstance().AddScore(_score);
		Destroy(gameObject);
	}
}
