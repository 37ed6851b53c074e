/*
 * Draws the match countdown from elapsed milliseconds and the total seconds: a mask sprite fills
 * by the elapsed fraction and a label shows the remaining minutes and seconds. UpdateTime also
 * fires one-off cues keyed on the remaining whole second: warning sounds in the last 30 seconds,
 * and voice clips with floating text at each full minute from 7 down to 1 and at 31 seconds.
 * _lastSecond keeps each cue to one firing per second, even though the method runs every frame.
 * Start must run first, because it finds the sprite and the label.
 */
using UnityEngine;

public class GameClock : MonoBehaviour {
	private static GameClock _instance;
	
	UIFilledSprite _fillSprite;
	UILabel _timeLabel;

	/// <summary>
	/// Last remaining second that fired a cue; the warning branch and every minute mark share it.
	/// </summary>
	private int _lastSecond;

	// Use this for initialization
	void Start () {
		_instance = this;

		_fillSprite = transform.FindChild("FilledSprite (ClockMask)").GetComponent(typeof(UIFilledSprite)) as UIFilledSprite;
		_fillSprite.fillAmount = 0;
		
		_timeLabel = transform.FindChild("Time-Label").GetComponent(typeof(UILabel)) as UILabel; 
		_timeLabel.text = "0";
		
		// Starting at -1, a count no second shows, lets every mark below fire on its first frame.
		_lastSecond = -1;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public static GameClock GetInstance(){
		return _instance;
	}
	
	public void UpdateTime(double mSecs, int totalTime){
		// Fill grows with elapsed time: 95,500 ms of a 120 s match gives 95500/120000 ≈ 0.796.
		_fillSprite.fillAmount = (float)(mSecs / (totalTime*1000));
		
		// Same example: floor(95.5) = 95, so 120 - 95 = 25 seconds remain.
		int remainSecs = (int)((totalTime) - Mathf.Floor((float)(mSecs/1000)));

		// 25 shows as "0 : 25"; 125 shows as "2 : 05".
		_timeLabel.text = (remainSecs/60).ToString() + " : " + (remainSecs%60).ToString("00");

		// In the last 30 seconds each new second is recorded once; only even values from 30 down
		// to 2 play the warning, so 0 stays silent.
		if(remainSecs <= 30 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;

			if(remainSecs % 2 == 0 && remainSecs != 0)
			{
				MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_WARNING, 100, 2);
			}
		}
		
		// Each minute mark plays two voice clips and shows the time as floating text. Because it
		// records the second, later frames within that same second skip it.
		if(remainSecs == 7 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SEVEN, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);

			FloatingTextManager.GetInstance().DisplayText("7:00");
		}
		
		if(remainSecs == 6 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SIX, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("6:00");
		}
		if(remainSecs == 5 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FIVE, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("5:00");
		}
		if(remainSecs == 4 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FOUR, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("4:00");
		}
		if(remainSecs == 3 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_THREE, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("3:00");
		}
		if(remainSecs == 2 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_TWO, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTES, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("2:00");
		}

		if(remainSecs == 1 * 60 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_ONE, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_MINUTE, 100, 3, 25000);
			
			FloatingTextManager.GetInstance().DisplayText("1:00");
		}
		// The 0:30 cue is keyed to 31 remaining seconds, which lies outside the warning branch's
		// range.
		if(remainSecs == 31 && remainSecs != _lastSecond)
		{
			_lastSecond = remainSecs;
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_THIRTY, 100, 2, 0);
			MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SECONDS, 100, 3, 30000);
			
			FloatingTextManager.GetInstance().DisplayText("0:30");
		}
	}

	public void UpdateTimeEx(double mSecs, int totalTime){
		_fillSprite.fillAmount = (float)(mSecs /(totalTime * 1000));

		// Same arithmetic as UpdateTime but with no cues; seconds are not zero-padded, so 125
		// shows as 2:5.
		int remainSecs = totalTime - (int)Mathf.Floor((float)(mSecs/1000));
		
		_timeLabel.text = (remainSecs/60).ToString() + ":" + (remainSecs % 60).ToString();

		// Flags the NGUI sprite so the changed fill is redrawn.
		_fillSprite.MarkAsChanged();
	}
}
