using UnityEngine;

/// <summary>
/// The stage-1 tutorial pointer: it points at what a step is about while a stage-1 game plays, and
/// stays hidden once that game is over and on the other stages.
/// </summary>
public class TrainingManager : MonoBehaviour {
	public const int STEP_1 = 1;
	public const int STEP_2 = 2;
	public const int STEP_3 = 3;

	private static TrainingManager _instance;

	void Start () {
		_instance = this;
		gameObject.active = false;
	}

	void Update () {
		if (!GameEngine.GetInstance().GameTimePlaying() || StageManager.GetInstance().CurrentStage != StageManager.STAGE_1)
			gameObject.active = false;
	}

	public static TrainingManager GetInstance(){
		return _instance;
	}

	public void ShowStep(int step, Transform target){
		gameObject.active = StageManager.GetInstance().CurrentStage == StageManager.STAGE_1;
		transform.position = target.position;
	}
}
