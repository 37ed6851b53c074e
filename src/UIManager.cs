using UnityEngine;

/// <summary>
/// Shows one view's object at a time; the scene hands in the views in the order of their ids.
/// </summary>
public class UIManager : MonoBehaviour {
	public const int UI_VIEW_GREETING = 0;
	public const int VIEW_MAIN = UI_VIEW_GREETING;
	public const int UI_VIEW_GAME = 1;
	public const int UI_VIEW_PAUSE = 2;
	public const int UI_VIEW_RANK = 3;
	public const int UI_VIEW_HOWTOPLAY = 4;
	public const int UI_VIEW_STORE = 5;
	public const int UI_VIEW_SETTING = 6;
	public const int VIEW_MAP = 7;
	public const int VIEW_LEVEL_FINISH = 8;
	public const int VIEW_BIG_LEVEL_FINISH = 9;

	private static UIManager _instance;

	public GameObject[] views;

	private int _currentView;

	// The views start active so that their scripts start; this one comes last in the scene and
	// then shows the greeting view alone.
	void Start () {
		_instance = this;
		ShowView(UI_VIEW_GREETING);
	}

	public static UIManager GetInstance(){
		return _instance;
	}

	public void ShowView(int id){
		for (int i = 0; i < views.Length; i++){
			views[i].active = (i == id);
		}
		_currentView = id;
	}

	public int CurrentView(){
		return _currentView;
	}

	public Camera GetUICamera(){
		return MyUIRoot.GetInstance().GetUICamera();
	}
}
