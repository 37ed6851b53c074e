using UnityEngine;

/// <summary>
/// The player's coins, high score, name and bought time extensions. A new player has coins for one
/// hint and one hammer strike.
/// </summary>
public class UserManager : MonoBehaviour {
	public int CHUI_COST_CORNS = 100;
	public int HINT_COST_CORNS = 50;

	private static UserManager _instance;

	private int _corns = 150;
	private int _highScore;
	private string _userName = "HIGH SCORE";
	private bool _plus2Min;
	private bool _plus5Min;

	void Start () {
		_instance = this;
	}

	public static UserManager GetInstance(){
		return _instance;
	}

	public int Stage
	{
		get{
			return StageManager.GetInstance().CurrentStage;
		}
	}

	public int Corns
	{
		get{
			return _corns;
		}
	}

	public void AddCorns(int corns){
		_corns += corns;
	}

	public void UseCorns(int corns){
		_corns -= corns;
	}

	public int GetHighScore(){
		return _highScore;
	}

	public void SetNewHighScore(int score){
		_highScore = score;
	}

	public string GetUserName(){
		return _userName;
	}

	public void SetUserName(string name){
		_userName = name;
	}

	public bool Plus2Min
	{
		get{
			return _plus2Min;
		}
		set{
			_plus2Min = value;
		}
	}

	public bool Plus5Min
	{
		get{
			return _plus5Min;
		}
		set{
			_plus5Min = value;
		}
	}
}
