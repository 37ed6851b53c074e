using UnityEngine;

/// <summary>
/// Created on first use, so it exists before MusicManager.Start asks for it.
/// </summary>
public class SettingManager {
	private static SettingManager _instance;

	private bool _bgmEnable = true;
	private bool _seEnable = true;

	public static SettingManager GetInstance(){
		if (_instance == null){
			_instance = new SettingManager();
		}
		return _instance;
	}

	public bool IsBGMEnable(){
		return _bgmEnable;
	}

	public bool IsSEEnable(){
		return _seEnable;
	}
}
