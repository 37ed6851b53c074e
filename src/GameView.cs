/*
 * Runs the in-game screen flow: stage intro, pause, time-up, victory and scoring. Panels appear
 * and disappear through iTween scale or move tweens. Most transitions chain through onComplete
 * callbacks that iTween invokes by method name on this GameObject, so those public method names
 * must match their strings. _stage, _score and _target hold the run's state, which the label
 * scripts read every frame.
 */
using UnityEngine;

public class GameView : MonoBehaviour {
	/// <summary>
	/// Update counts frames after OnTimeupFadeInCompleteEx, and the check is strict, so
	/// OnTimeupFadeInComplete runs on the 61st frame.
	/// </summary>
	private const int TIME_UP_LAST_FRAMES = 60;

	private static GameView _instance;
	
	public UIPanel _gameoverPanel;
	public UIPanel _nextStagePanel;
	public UIPanel _completeLevelPanel;

	private UIPanel _timeupPanel;
	private Vector3 _timeupPanelOrigPosition;
	
	/// <summary>
	/// Found in Start under GameOver-Panel. It is a different field from the inspector-assigned
	/// _gameoverPanel, and it is the one the time-up flow and BackMainMenu tween.
	/// </summary>
	private UIPanel _gameOverPanel;
	
	private UIPanel _newScorePanel;
	private UIPanel _pausePanel;
	
	private UILabel _scoreLabel;
	
	private NumberLabel _scoreScript;
	
	/// <summary>
	/// Set by OnTimeupFadeInCompleteEx and cleared by OnTimeupFadeInComplete, so the countdown in
	/// Update fires that method once.
	/// </summary>
	private bool timeupStart;
	
	private int timeupFrameCount;
	
	public float tweenInTime = 0.5f;
	public float tweenOutTime = 0.3f;
	
	private Vector3 _stagePanelPos = new Vector3(-55f, 426f, -1f);
	
	/// <summary>
	/// True while this view's pause panel is up. GamePause refuses to pause again while it is set,
	/// and RestartLevel, NewGame and GameResume do nothing unless it is set.
	/// </summary>
	private bool _pause;
	
	
	/// <summary>
	/// One below the stage being introduced: GameStartFromStage stores stage-1, the intro panel is
	/// labelled _stage+1, and OnNextStagePanelFadeOutComplete adds one when the intro ends.
	/// </summary>
	private int _stage;
	private int _target;
	private int _score;
	
	private Vector3 scaleToAmt = new Vector3(0.001f, 0.001f, 0.001f);

	void Start () {
		_instance = this;
		
		_pause = false;
		
		// FindChild returns null for a missing name, so each of these child names must exist or
		// GetComponent throws.
		_timeupPanel = transform.FindChild("TimesUp-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		_timeupPanelOrigPosition = _timeupPanel.transform.localPosition;	
		
		_gameOverPanel = transform.FindChild("GameOver-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		
		_pausePanel = transform.FindChild("Pause-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		
		_newScorePanel = transform.FindChild("NewScore-Panel").GetComponent(typeof(UIPanel)) as UIPanel;
		
		
		_gameoverPanel.transform.localScale = scaleToAmt;
		_nextStagePanel.transform.localScale = scaleToAmt;
		_completeLevelPanel.transform.localScale = scaleToAmt;

		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  VIEW_MAIN  call Playhaven init");
		PlayHavenManager.instance.ContentRequest("bootup", true);


	}
	
	void Update () {
		if (timeupStart){
			timeupFrameCount ++;
			if (timeupFrameCount > TIME_UP_LAST_FRAMES){
				OnTimeupFadeInComplete();
			}
		}

	}
	
	private void OnApplicationPause(bool pause)
	{
		// Unity passes true when the app goes to the background; only pausing is handled here.
		if (pause){
			GamePause();
		}
	}
	
	private void OnApplicationFocus(bool lose)
	{
	}
	
	public static GameView GetInstance(){
		return _instance;
	}
	
	
	/// <summary>
	/// Time-up chain: the game-over panel scales in, OnGameOverScaleInComplete scales it back out,
	/// and OnGameOverScaleOutComplete destroys the engine and shows the main view.
	/// </summary>
	public void TimeUp(){
		Debug.Log("TimeUp  enter");
		
		iTween.ScaleTo(_gameOverPanel.gameObject, iTween.Hash("scale", new Vector3(1,1,1), 
																		   "time", tweenInTime, 
																		   "islocal", true,
																		   "onComplete", "OnGameOverScaleInComplete",
																		   "onCompleteTarget", gameObject));
	}
	
	public void OnGameOverScaleInComplete(){
		Debug.Log("OnGameOverScaleInComplete  enter");	
		
		iTween.ScaleTo(_gameOverPanel.gameObject, iTween.Hash("scale", scaleToAmt, 
																		        "time", tweenOutTime, 
																		        "islocal", true,
																		        "onComplete", "OnGameOverScaleOutComplete",
																		        "onCompleteTarget", gameObject));
	}
	
	public void OnGameOverScaleOutComplete(){
		Debug.Log("OnGameOverScaleOutComplete  enter");	
		GameEngine.GetInstance().GameDestroy();
		
		UIManager.GetInstance().ShowView(UIManager.VIEW_MAIN);

	}
	
	public void OnTimeupFadeInCompleteEx(){
		timeupStart = true;
		timeupFrameCount = 0;
	}
	
	public  void StageLose(){
	}
	
	/// <summary>
	/// OnCompleteLevelFadeInComplete is empty, so the panel stays up until StageVictoryClose
	/// shrinks it.
	/// </summary>
	public void StageVictory(){
		Debug.Log("StageVictory  enter");	
		
		iTween.ScaleTo(_completeLevelPanel.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f), 
																		  "time", tweenInTime, 
																		  "islocal", true,
																		  "onComplete", "OnCompleteLevelFadeInComplete",
																		  "onCompleteTarget", gameObject));	
																		  
		MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMPLETE, 100, 2);
	}
	
	public void StageVictoryClose(){
		
		// StageManager advances before the shrink; GameClear runs only after the shrink finishes.
		StageManager.GetInstance().GotoNextStage();
		
		iTween.ScaleTo(_completeLevelPanel.gameObject, iTween.Hash("scale", scaleToAmt, 
																		  "time", tweenOutTime, 
																		  "islocal", true,
																		  "onComplete", "OnCompleteLevelFadeOutComplete",
																		  "onCompleteTarget", gameObject));	


	}
	
	public void OnCompleteLevelFadeInComplete()
	{
	}
	
	
	/// <summary>
	/// The intro resets the panel to the centre and scales it in. Completion leads to NextStage and
	/// then to OnNextStagePanelFadeOutComplete, which starts the engine.
	/// </summary>
	public void NotifyGameClearFinishExt()
	{
		UIManager.GetInstance().ShowView(UIManager.VIEW_LEVEL_FINISH);
		
		(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
		
		_nextStagePanel.transform.localPosition = new Vector3(0,0,-2);

		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1,1,1), 
																		  "time", tweenInTime, 
																		  "islocal", true,
																		  "onComplete", "OnNextStagePanelFadeInComplete",
																		  "onCompleteTarget", gameObject));	
	}
	
	public void NotifyGameClearFinish()
	{
		Debug.Log("NotifyGameClearFinish   stage=" + UserManager.GetInstance().Stage);
		
		// True for the first stage of each group: with 5 cities per stage, stages 1 and 6 show the
		// big finish view, while stage 7 returns to the map.
		if ((UserManager.GetInstance().Stage) % MapPanel.GetInstance().CityNumPerStage == 1){
			GameEngine.GetInstance().GameDestroy();
			UIManager.GetInstance().ShowView(UIManager.VIEW_BIG_LEVEL_FINISH);
			return;
		}	
		
		GameEngine.GetInstance().GameDestroy();
		
		MapPanel.GetInstance().GoStage(UserManager.GetInstance().Stage);
		UIManager.GetInstance().ShowView(UIManager.VIEW_MAP);
	
	}
	
	public void OnCompleteLevelFadeOutComplete()
	{
		GameEngine.GetInstance().GameClear();
	}
	
	public void OnTimeupFadeInComplete(){
		// Cleared first so Update stops calling this method.
		timeupStart = false;
		GameEngine.GetInstance().GameDestroy();
	
		iTween.MoveTo(_timeupPanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 2, 
																		   "islocal", true,
																		   "onComplete", "OnTimeupFadeOutComplete",
																		   "onCompleteTarget", gameObject));
		
		// When the score is at or above the target, nothing more happens here. Otherwise a score
		// at or above the high score is saved and the new-score panel slides in; any lower score
		// brings in the game-over panel. For example, with target 1000 and high score 800, a score
		// of 850 is recorded and 700 shows game over.
		if(_score >= _target){
			//stage complete
		}else if (_score >= UserManager.GetInstance().GetHighScore()){
		
			UserManager.GetInstance().SetNewHighScore(_score);
			
			iTween.MoveTo(_newScorePanel.gameObject, iTween.Hash("position", new Vector3(0,0,-2), 
					   														   "time", 2, 
					   														   "islocal", true,
					   														   "onComplete", "OnNewScorePanelFadeInComplete",
					   														   "onCompleteTarget", gameObject));
		}else{
			iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(0,0,-2), 
					   														   "time", 2, 
					   														   "islocal", true));
		}
		
	}
	
	
	public void OnGameOverPanelFadeOutComplete(){
		GameEngine.GetInstance().GameStart();
	}
	
	public void OnGameOverPanelFadeInComplete(){
	}
	
	public void OnTimeupFadeOutComplete(){
	}
	
	public void OnNextStagePanelFadeInComplete(){
		NextStage();	
	}

	/// <summary>
	/// GameStart sets 0 and labels the intro 1-1; when the intro ends, _stage becomes 1.
	/// </summary>
	public void OnNextStagePanelFadeOutComplete(){
		_stage ++;
		
		
			GameEngine.GetInstance().GameStart();
	}
	
	
	public void FirstStage(){
	}
	
	/// <summary>
	/// Called from the intro's fade-in callback or from NextStageClick. The shrink and the move run
	/// together, and only the shrink carries a callback, so the fade-out handler runs once.
	/// </summary>
	public void NextStage(){
		
		MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_STAGE_COMPLETE, 100, 2);
		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(0.2f, 0.2f, 0.2f), 
																		  "time", tweenOutTime, 
																		  "islocal", true,
																		  "onComplete", "OnNextStagePanelFadeOutComplete",
																		  "onCompleteTarget", gameObject));
		
		iTween.MoveTo(_nextStagePanel.gameObject, iTween.Hash("position", new Vector3(-45f,480,-2), 
																		   "time", tweenOutTime, 
																		   "islocal", true));
	}	
	
	
	/// <summary>
	/// The engine's timer must be running, and neither this view nor the engine may already be
	/// paused.
	/// </summary>
	public void GamePause(){
		if (!GameEngine.GetInstance().GameTimePlaying()){
			return;
		}
		if (_pause){
			return;
		}
		if (GameEngine.GetInstance().IsGamePause()){
			return;
		}
		GameEngine.GetInstance().GamePause();
		_pause = true;
		
		Debug.Log("GamePause  move panel");
		
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(0,0,-2), 
																		   "time", 1, 
																		   "islocal", true));
	}
	
	/// <summary>
	/// Leaves the pause menu for the map at UserManager's stage; the engine is destroyed, not
	/// resumed.
	/// </summary>
	public void RestartLevel(){
		if (!_pause){
			return;
		}
		_pause = false;
		
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 1, 
																		   "islocal", true));
																		   
		GameEngine.GetInstance().GameDestroy();
		
		MapPanel.GetInstance().GoStage(UserManager.GetInstance().Stage);
		UIManager.GetInstance().ShowView(UIManager.VIEW_MAP);																		   
		
	}
	
	public void NewGame(){
		if (!_pause){
			return;
		}
		_pause = false;
		
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 1, 
																		   "islocal", true));
																		   
		GameEngine.GetInstance().GameDestroy();
		
		GameStart();
	}
	
	public void OnPausePanelFadeOutCompleteForNewGame(){
	}
	
	/// <summary>
	/// _pause stays set until OnPausePanelFadeOutComplete, so the engine remains paused and
	/// GamePause is refused during the one-second slide.
	/// </summary>
	public void GameResume(){
		if (!_pause){
			return;
		}
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 1, 
																		   "islocal", true,
																		   "onComplete", "OnPausePanelFadeOutComplete",
																		   "onCompleteTarget", gameObject));
	}
	
	public void OnPausePanelFadeOutComplete(){
		GameEngine.GetInstance().GameResume();
		
		_pause = false;
	}
	
	/// <summary>
	/// Stage 3 gives _stage 2, an intro labelled 3, and _stage 3 once the intro ends.
	/// </summary>
	public void GameStartFromStage(int stage){
		Debug.Log("GameStartFromStage  enter  stage=" + stage);
		
		_stage = stage-1;
		_score = 0;
		
		StageManager.GetInstance().GotoStage(stage);
		
		
		
		(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
		
		_nextStagePanel.transform.localPosition = new Vector3(0,0,-2);

		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1,1,1), 
																		  "time", tweenInTime, 
																		  "islocal", true,
																		  "onComplete", "OnNextStagePanelFadeInComplete",
																		  "onCompleteTarget", gameObject));	
	}
	
	public void GameStart(){
		_stage = 0;
		_score = 0;
		
		(_nextStagePanel.GetComponent(typeof(NextStageClick)) as NextStageClick).SetStage(_stage+1);
		
		_nextStagePanel.transform.localPosition = new Vector3(0,0,-2);

		iTween.ScaleTo(_nextStagePanel.gameObject, iTween.Hash("scale", new Vector3(1,1,1), 
																		  "time", tweenInTime, 
																		  "islocal", true,
																		  "onComplete", "OnNextStagePanelFadeInComplete",
																		  "onCompleteTarget", gameObject));	
	}
	
	public void Replay(){	
		
		GameStart();
	}
	
	/// <summary>
	/// Nothing is chained here, so _pause is cleared and the engine destroyed while the panel is
	/// still sliding.
	/// </summary>
	public void BackMainMenuEx(){
		iTween.MoveTo(_pausePanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 2, 
																		   "islocal", true));	
																		   
		_pause = false;															   
		GameEngine.GetInstance().GameDestroy();
		UIManager.GetInstance().ShowView(UIManager.VIEW_MAIN);
	}
	
	/// <summary>
	/// Slides the panel to +768 and does not call GameDestroy; OnTimeupFadeInComplete calls it
	/// before this panel slides in.
	/// </summary>
	public void BackMainMenu(){
		iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(768,0,0), 
																		   "time", 2, 
																		   "islocal", true));																	
		UIManager.GetInstance().ShowView(UIManager.VIEW_MAIN);
	}
	
	public void NewScoreInputComplete(string name){
		UserManager.GetInstance().SetUserName(name);
	
		iTween.MoveTo(_newScorePanel.gameObject, iTween.Hash("position", new Vector3(-768,0,0), 
																		   "time", 2, 
																		   "islocal", true,
																		   "onComplete", "OnNewScorePanelFadeInComplete",
																		   "onCompleteTarget", gameObject));
		
		iTween.MoveTo(_gameOverPanel.gameObject, iTween.Hash("position", new Vector3(0,0,-2), 
																		   "time", 2, 
																		   "islocal", true));
	}
	
	public int Stage
	{
		get{
			return _stage;
		}
		set{
			_stage = value;
		}
	}
	
	public int Target
	{
		get{
			return _target;
		}
		set{
			_target = value;
		}
	}
	
	public int Score
	{
		get{
			return _score;
		}
		set{
			_score = value;
		}
	}

	/// <summary>
	/// Amounts of 0 or less are ignored. The praise thresholds are strict: 301 and up gives
	/// Wowooooo!, 201–300 Excelent!, 121–200 Great!, 81–120 Good!, and 80 or less shows no praise.
	/// </summary>
	public void AddScoreByCombo(int v)
	{
		if(v <= 0) return;

		FloatingTextManager.GetInstance().DisplayTextAt(transform, 280f, 280f, "+" + v);

		if(v > 300)
		{
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220f, 200f, "Wowooooo!", 1.5f, 0.2f);
		}
		else if(v > 200)
		{
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220f, 200f, "Excelent!", 1.5f, 0.2f);
		}
		else if(v > 120)
		{
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220f, 200f, "Great!", 1.5f, 0.2f);
		}
		else if(v > 80)
		{
			FloatingTextManager.GetInstance().DisplayTextAt(transform, 220f, 200f, "Good!", 1.5f, 0.2f);
		}
		
		AddScore(v);
	}
	
	public void AddScore(int v){
		_score += v;
		
		// Checked on every addition: with target 1000, adding 60 to 950 calls Show, and a later
		// +20 calls it again.
		if (_score >= _target){
			StageCompletePanel.GetInstance().Show(true);
		}
	}
}
