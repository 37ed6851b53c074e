using UnityEngine;

public class SkillManager {
	private static SkillManager _instance;

	public static SkillManager GetInstance(){
		if (_instance == null){
			_instance = new SkillManager();
		}
		return _instance;
	}

	/// <summary>
	/// A stage starts with the hammer put away.
	/// </summary>
	public void InitSkill(){
		GameEngine.GetInstance().ChuiMode = false;
	}
}
