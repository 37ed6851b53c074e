/*
 * Drives one tile on the match board: it moves the tile toward the screen position of its grid
 * cell, turns touches into press, click and drag reports, and tells GameEngine when the tile
 * lands, falls or is removed. Each frame, Update either runs a pending destruction countdown and
 * returns, or runs the delayed fall start, the overlay spin and the movement step. The public fall
 * and move calls only set the target cell and flags, and Update does the stepping. In Chui mode,
 * two presses on the same tile lead to a paid destroy.
 */
using UnityEngine;

public class GameCube : MonoBehaviour 
{
	/// <summary>
	/// Starting value of _speedFactor for each move, and the amount it is multiplied by on every
	/// read of MoveSpeed, so a move speeds up by 20% per read.
	/// </summary>
	private const float SPEED_FACTOR_STEP = 1.2f;

	/// <summary>
	/// Frame counts for the pending-destroy countdown in Update, both shifted by _delayFrames: the
	/// effect fires on frame 1 + delay and a cleared tile is removed on frame 5 + delay, so a delay
	/// of 2 gives frames 3 and 7.
	/// </summary>
	private const int PENDING_DESTROY_FRAME_COUNT = 1;
	private const int PENDING_DESTROY_FRAME_COUNT_FALL = 5;
	/// <summary>
	/// Frames Update waits after FallOneLevel or FallNLevel before StartFall begins the move.
	/// </summary>
	private const int PENDING_FALL_FRAME_COUNT = 3;

	/// <summary>
	/// Cube's sniff type.
	/// </summary>
	private const int SNIFF_TYPE_NONE = 0;
	private const int SNIFF_TYPE_HOR = 1;
	private const int SNIFF_TYPE_VER = 2;
	private const int SNIFF_TYPE_SCALE = 3;
	private const int SNIFF_TYPE_HOR_SCALE = 4;
	private const int SNIFF_TYPE_VER_SCALE = 5;
	/// <summary>
	/// Highest sniff type; CheckSniff draws a type from 0 to this value inclusive, and only HOR,
	/// VER and ROTATE have motion code.
	/// </summary>
	private const int SNIFF_TYPE_ROTATE = 6;
	/// <summary>
	/// Max rate of sniff
	/// </summary>
	private const int SNIFF_RATE_MAX = 10000;

	//touch direction
	public const int TOUCH_DIRECTION_NONE = 0;
	/// <summary>
	/// Direction codes returned by CheckDirection and passed to GameEngine.NotifyCubeDragged; NONE
	/// means the drag was too short to count.
	/// </summary>
	public const int TOUCH_DIRECTION_UP = 1;
	public const int TOUCH_DIRECTION_DOWN = 2;
	public const int TOUCH_DIRECTION_LEFT = 3;
	public const int TOUCH_DIRECTION_RIGHT = 4;
	
	public GameObject DestroyEffectRed;
	public GameObject DestroyEffectBlue;
	public GameObject DestroyEffectYellow;
	public GameObject DestroyEffectGreen;
	public GameObject DestroyEffectOri;
	public GameObject DestroyEffectPurple;
	
	public GameObject DestroyingEffectPrefab;
	public GameObject DestroyRockPrefab;
	public GameObject HintSpritePrefab;
		
	/// <summary>
	/// Grid cell the tile moves toward or rests in; FallOneLevel and FallNLevel lower _xCo, and
	/// Update does nothing while either value is negative.
	/// </summary>
	int _xCo ;
	int _yCo ;
	/// <summary>
	/// Cell where the tile last finished a move; it is -1 until the first arrival and is passed to
	/// NotifyFalling as the cell being left.
	/// </summary>
	int _prevCOX ;
	int _prevCOY ;
	
	/// <summary>
	/// Cell recorded by DestroyMe, which NotifyDestroyed reports as the cell the tile was removed
	/// from.
	/// </summary>
	int _lastCOX ;
	int _lastCOY ;

	int _currentPosX ;
	int _currentPosY ;
	bool _moving ;
	/// <summary>
	/// Base speed from GameEngine; the fall methods replace it with the fall speed, and only Start
	/// sets it from the move speed.
	/// </summary>
	float _moveSpeed ;
	/// <summary>
	/// Growth factor of MoveSpeed, reset by StartMove, StartFall and SetOrignalPosition.
	/// </summary>
	float _speedFactor = 1.0f;
	/// <summary>
	/// Set on the first arrival only, so the landing sound plays once per tile.
	/// </summary>
	bool _falled ;
	
	int _type;
	
	/// <summary>
	/// Set from DestroyMe until a chain takes the hit or the tile is removed; while it is set,
	/// Update shakes the tile and skips falling and moving.
	/// </summary>
	bool _pendingDestroy;
	int _pendingDestroyFrameCount;
	
	bool _destroying;
	/// <summary>
	/// Shake scale: Random.Range(-5, 5) gives whole numbers from -5 to 4, so the offsets run from
	/// -3 to 2.4 units.
	/// </summary>
	float destroyingShakeFactor = 0.6f;

	bool _pendingFall ;
	bool _falling ;
	int _pendingFallFrameCount ;
	
	/// <summary>
	/// Set by FallClear; the tile then drops toward y -400 at a tenth of normal speed and reports
	/// no arrival.
	/// </summary>
	bool _fallingClear ;

	int _delayFrames;

	/// <summary>
	/// Position saved by DestroyMe; it is the centre of the shake and the place a surviving tile is
	/// put back.
	/// </summary>
	Vector3 lastPosition;
	
	//cube sniff
	int _sniff;
	/// <summary>
	/// Wobble direction: true while the amount grows, false while it shrinks.
	/// </summary>
	bool _sniffFlag;
	float _sniffHorAmt;
	/// <summary>
	/// Turn-around limit; the amount flips once it passes this value, so with a step of 1 and a
	/// limit of 4 it swings between 5 and -5.
	/// </summary>
	float _sniffHorAmtMax;
	Vector3 _sniffOriPosition;
	Quaternion _sniffOriRotate;
	Vector3 _sniffOriScale;
	float _sniffRotateAmt;
	float _sniffRotateAmttMax;

	// Touch start position
	bool _press ;
	Vector3 _touchStartPosition ;
	/// <summary>
	/// Last ended-touch position caught in OnGUI, used on release when no live touch is left to
	/// read.
	/// </summary>
	Vector3 _touchEndPosition;

	UILabel _label ;
	
	UISprite _foregroundSprite ;
	/// <summary>
	/// Becomes true only after EnableChain3, which also sets _foregroundSprite, so Update always
	/// has a sprite to spin.
	/// </summary>
	bool _rotation ;

	bool _focus;
	public bool Focus
	{
		set{ _focus = value; }
		get{ return _focus; }
	}

	// Use this for initialization
	void Start () {
		
		
		_moveSpeed = GameEngine.GetInstance().GetCubeMoveSpeed();
		_pendingDestroy = false;
		_pendingFall = false;
		_falling = false;
		_destroying = false;
		_fallingClear = false;
		_press = false;
		
		_prevCOX = -1;
		_prevCOY = -1;
		
		_sniffOriPosition = transform.localPosition;
		
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// A pause freezes all timers and movement.
		if(GameEngine.GetInstance().IsGamePause())
		{
			return;
		}
		
		if(_xCo<0 || _yCo<0)
		{
			return;
		}
		
		
		// Destruction countdown; nothing else runs for this tile while it is pending, not even
		// falling or moving.
		if(_pendingDestroy)
		{
			bool showed = false;
			_pendingDestroyFrameCount++;
			// Fires exactly once, on frame 1 + _delayFrames; DestroyMe can raise _delayFrames
			// while pending and before this frame, which pushes it later.
			if (_pendingDestroyFrameCount == PENDING_DESTROY_FRAME_COUNT + _delayFrames)
			{
				// True means a chain layer took the hit, so the tile stays, the countdown ends and
				// the tile snaps back to lastPosition. False means the tile was cleared and its
				// effect started.
				showed = InvokeDestroyEffect();
				MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_SAND, 100, 3);
			}
			
			if (showed) 
			{
				_pendingDestroy = false;
				_pendingDestroyFrameCount = 0;
				transform.localPosition = lastPosition;
			} 
			else 
			{
				// Reached only when the effect frame did not save the tile, so a cleared tile is
				// removed four frames after its effect.
				if (_pendingDestroyFrameCount == PENDING_DESTROY_FRAME_COUNT_FALL + _delayFrames) 
				{
					NotifyDestroyed();
				}
				// The shake is measured from the saved position, not the current one, so the
				// offsets never drift.
				transform.localPosition = new Vector3 (
					lastPosition.x + Random.Range (-5, 5) * destroyingShakeFactor, 
					lastPosition.y + Random.Range (-5, 5) * destroyingShakeFactor, 
					lastPosition.z);
			}
			
			return;

		}
		
		// There is no return here, so on the frame StartFall sets _moving the movement below
		// starts at once.
		if(_pendingFall)
		{
			_pendingFallFrameCount++;
			if(_pendingFallFrameCount == PENDING_FALL_FRAME_COUNT)
			{
				StartFall();
				_pendingFall = false;
			}
			
			
		}
		
		if(_rotation)
		{
			// Spins the sprite 20 degrees per second about its z axis.
			_foregroundSprite.transform.Rotate(new Vector3(0, 0, 1) , 20 * Time.deltaTime);
			_foregroundSprite.MarkAsChanged();
		}
		
		if(_moving)
		{
			Vector3 v ;
			// A clearing fall keeps the cell's x and z but aims at y -400.
			if(_fallingClear)
			{
				v = new Vector3(GameEngine.GetInstance().GetCubePosition(_xCo, _yCo).x, -400, GameEngine.GetInstance().GetCubePosition(_xCo, _yCo).z);
			}
			else
			{
				v = GameEngine.GetInstance().GetCubePosition(_xCo, _yCo);
			}
			// Exact comparison works because each step below snaps to the target once the gap left
			// is smaller than one step.
			if(transform.localPosition.x == v.x && transform.localPosition.y == v.y)
			{
				
				_moving = false;
				_falling = false;
								
				// Only normal moves register the tile at its cell with GameEngine; a clearing fall
				// just ends.
				if(!_fallingClear)
				{
					GameEngine.GetInstance().CubeAtPosition(_xCo, _yCo, _type, gameObject);				
				}
				else
				{
					_fallingClear = false;
				}
				_prevCOX = _xCo;
				_prevCOY = _yCo;
				if(!_falled)
				{
					_falled = true;
					MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_FALL_GROUND, 100, 3);
				}
				return;
			}
			

			
			
			// x and y are stepped separately in the same frame and z is forced to 0. Each read of
			// MoveSpeed raises the factor, so one frame can read a step of 12 in the test and 14.4
			// in Min, taking x from 100 to 85.6. At x 5 the gap is below the step, so x snaps to
			// 0.
			if(transform.localPosition.x != v.x)
			{
								
				if(transform.localPosition.x > v.x)
				{
					if(transform.localPosition.x - v.x < MoveSpeed)
					{
						transform.localPosition = new Vector3(v.x,transform.localPosition.y,0);
					}
					else
					{
						transform.localPosition = new Vector3(transform.localPosition.x - Mathf.Min(MoveSpeed, transform.localPosition.x - v.x) ,transform.localPosition.y,0);
					}
				}
				else 
				{
					if(v.x - transform.localPosition.x< MoveSpeed)
					{
						transform.localPosition = new Vector3(v.x,transform.localPosition.y,0);
					}
					else
					{
						transform.localPosition = new Vector3(transform.localPosition.x  + Mathf.Min(MoveSpeed, v.x - transform.localPosition.x),transform.localPosition.y,0);

					}
				}

			}
			
			if(transform.localPosition.y != v.y)
			{
				
				if(transform.localPosition.y > v.y)
				{
					if(transform.localPosition.y - v.y < MoveSpeed)
					{
						transform.localPosition = new Vector3(transform.localPosition.x,v.y,0);
					}
					else
					{
						transform.localPosition = new Vector3(transform.localPosition.x ,transform.localPosition.y - Mathf.Min(MoveSpeed, transform.localPosition.y - v.y),0);
					}
				}
				else 
				{
					if(v.y - transform.localPosition.y < MoveSpeed)
					{
						transform.localPosition = new Vector3(transform.localPosition.x,v.y,0);
					}
					else
					{
						transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y  + Mathf.Min(MoveSpeed, v.y - transform.localPosition.y),0);
						
					}
				}
				
			}
			

		}
					
	}

	public void Hint()
	{
		// Spawns the hint sprite as a child centred on the tile, so it moves and is destroyed with
		// the tile.
		GameObject hintS = Instantiate(HintSpritePrefab) as GameObject;
		hintS.transform.parent = transform;
		hintS.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Runs the tile's idle wobble, or starts one at random.
	/// </summary>
	void CheckSniff()
	{
		// No wobble while the tile is falling, pending destruction or moving, because the wobble
		// writes transform.localPosition directly.
		if (_pendingFall || _pendingDestroy || _moving)
		{
			return;
		}
		
		// An active wobble steps once per call; otherwise a new one starts with a 1 in 10000
		// chance, and only when the draw equals _type.
		if(_sniff > SNIFF_TYPE_NONE)
		{
			switch(_sniff)
			{
				case SNIFF_TYPE_HOR:
					if(_sniffFlag)
					{
						_sniffHorAmt ++;
						if(_sniffHorAmt > _sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
					else
					{
						_sniffHorAmt --;
						if(_sniffHorAmt < -_sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
				
					transform.localPosition = new Vector3(_sniffOriPosition.x + _sniffHorAmt, _sniffOriPosition.y, _sniffOriPosition.z);
				
					// The wobble stops only as it passes the rest point, with a 1 in 4 chance
					// (Random.Range(0, 4) gives 0 to 3), so the tile ends where it started.
					if(_sniffHorAmt == 0 && (Random.Range( 0,4) == 1))
					{
						StopSniff();
					}
				break;
				case SNIFF_TYPE_VER:
					if(_sniffFlag)
					{
						_sniffHorAmt ++;
						if(_sniffHorAmt > _sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
					else
					{
						_sniffHorAmt --;
						if(_sniffHorAmt < -_sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
					
					transform.localPosition = new Vector3(_sniffOriPosition.x, _sniffOriPosition.y + _sniffHorAmt, _sniffOriPosition.z);
					
					if(_sniffHorAmt == 0 && (Random.Range( 0,4) == 1))
					{
						StopSniff();
					}
				break;
				case SNIFF_TYPE_SCALE:
				break;
				case SNIFF_TYPE_HOR_SCALE:
				break;
				case SNIFF_TYPE_VER_SCALE:
				break;
				case SNIFF_TYPE_ROTATE:
					if(_sniffFlag)
					{
						_sniffHorAmt += 0.05f;
						if(_sniffHorAmt > _sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
					else
					{
						_sniffHorAmt -= 0.05f;
						if(_sniffHorAmt < -_sniffHorAmtMax)
						{
							_sniffFlag = !_sniffFlag ;
						}
					}
					
					// Adds the amount straight onto the z component of the stored rotation.
					transform.localRotation = new Quaternion(_sniffOriRotate.x, _sniffOriRotate.y, _sniffOriRotate.z + _sniffHorAmt, _sniffOriRotate.w);
					
					
					// Float steps of 0.05 seldom land on exactly 0, so the stop test uses a small
					// window around 0.
					if(_sniffHorAmt<0.05f && _sniffHorAmt>-0.05f &&  (Random.Range( 0,4) == 1))
					{
						StopSniff();
					}
				break;				
			}
		}
		else
		{
			if(Random.Range( 0,SNIFF_RATE_MAX) == _type)
			{
				// Draws a value from 0 to 6; 0 leaves the tile idle.
				_sniff = Random.Range( 0,SNIFF_TYPE_ROTATE+1);
				switch(_sniff)
				{
					case SNIFF_TYPE_HOR:
						_sniff = SNIFF_TYPE_HOR ;
						_sniffHorAmt = 0;
						_sniffFlag = true;
						_sniffHorAmtMax = 4;
						// Records the rest pose that every later wobble step is measured from.
						_sniffOriPosition = transform.localPosition;
					break;
					case SNIFF_TYPE_VER:
						_sniff = SNIFF_TYPE_VER ;
						_sniffHorAmt = 0;
						_sniffFlag = true;
						_sniffHorAmtMax = 4;
						_sniffOriPosition = transform.localPosition;
					break;
					case SNIFF_TYPE_SCALE:
					break;
					case SNIFF_TYPE_HOR_SCALE:
					break;
					case SNIFF_TYPE_VER_SCALE:
					break;
					case SNIFF_TYPE_ROTATE:
						_sniff = SNIFF_TYPE_ROTATE ;
						_sniffHorAmt = 0;
						_sniffFlag = true;
						_sniffHorAmtMax = 4;
						_sniffOriRotate = transform.localRotation;
					break;
				}

			}
		}
		
	}

	public void StopSniff()
	{
	}

	void OnClick()
	{

	}
		
	// Touch began   or ended
	void OnPress(bool press)
	{
		
		// Input is ignored while the tile moves, in both modes.
		if(_moving)
		{
			return;
		}
	
		// In Chui mode the first press selects this cell and moves the Chui marker onto it; a
		// second press on the same cell destroys the tile and leaves the mode.
		if(GameEngine.GetInstance().ChuiMode)
		{
			if(press)
			{
				if(GameEngine.GetInstance().ChuiX == _xCo && GameEngine.GetInstance().ChuiY == _yCo)
				{
					DestroyByChui();
					GameEngine.GetInstance().ChuiMode = false;
				}
				else
				{
					ChuiScript.GetInstance().transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, -2);
					GameEngine.GetInstance().ChuiX = _xCo;
					GameEngine.GetInstance().ChuiY = _yCo;
				}
			}
		}
		else
		{
			if(!press)
			{
				//touch end position...
				Vector3 end;
				// On release the end point comes from the live touch if there is one, else from
				// the position OnGUI cached when the touch ended.
				if(Input.touchCount>0)
				{
					Debug.Log("GameCube onPress  touchCount>0");
					end = Input.GetTouch(0).position;
				}
				else
				{
					Debug.Log("GameCube onPress  touchCount<=0");
					end = _touchEndPosition;
				}
				
				//calculate drag direction...
				int direction = CheckDirection(_touchStartPosition, end);
				Debug.Log("GameCube onPress  direction=" + direction);
				
				// A long enough drag becomes a drag report unless the tile is already pending
				// destruction; anything else is a click, but only if this tile saw the touch
				// begin.
				if(direction != TOUCH_DIRECTION_NONE && !_pendingDestroy)
				{
					GameEngine.GetInstance().NotifyCubeDragged(_xCo, _yCo ,direction, gameObject);
				}
				else
				{
					if(_press)
					{
						if(GameEngine.GetInstance().NotifyClickCube(_xCo, _yCo ,gameObject))
						{
							// When GameEngine takes the click, the touch scan below is skipped, so
							// _press stays set.
							return;
						}
					}
				}
			}
			else
			{
				GameEngine.GetInstance().NotifyPressCube(_xCo, _yCo ,gameObject);
			}
			
			// This runs after the notifications, so on release _press is still true when the click
			// test reads it, and on press the start position is stored after NotifyPressCube.
			if(Input.touchCount>0){
				for(int i=0;i<Input.touchCount;i++) {
					if(Input.GetTouch(i).phase == TouchPhase.Began ) {
						Debug.Log("OnPress  enter");
						_press = true;
						_touchStartPosition = Input.GetTouch(i).position;
					}
					if(Input.GetTouch(i).phase == TouchPhase.Ended ) {
						Debug.Log("OnRelease  enter");
						_press = false;
					}
				}
			}
		}
	}
	
	void OnGUI()
	{		
		// Keeps the end position of the first touch for OnPress, which may run after the touch has
		// left Input.
		if(Input.touchCount>0){
			if(Input.GetTouch(0).phase == TouchPhase.Ended){
				_touchEndPosition = Input.GetTouch(0).position;
			}
		}
	}
	
	/// <summary>
	/// Checks the drag direction.
	/// </summary>
	/// <returns>
	/// The direction.
	/// </returns>
	/// <param name='start'>
	/// Start.
	/// </param>
	/// <param name='end'>
	/// End.
	/// </param>
	int CheckDirection(Vector3 start, Vector3 end)
	{
		// Drags shorter than 25 screen pixels count as no direction; otherwise the larger axis
		// wins and ties go to vertical. For example, (30, -10) is 31.6 long and returns RIGHT, and
		// (20, 20) is 28.3 long and returns UP. Screen y grows upward.
		Vector3 dv  = end - start;
		float dl = Mathf.Sqrt(dv.x*dv.x +dv.y*dv.y); 
		if(dl< 25)
		{
			return TOUCH_DIRECTION_NONE ;
		}
		if( Mathf.Abs(dv.x) > Mathf.Abs(dv.y))
		{
			if(dv.x >0)
			{
				return TOUCH_DIRECTION_RIGHT;
			}
			else
			{
				return TOUCH_DIRECTION_LEFT;
			}
		}
		else
		{
			if(dv.y >0)
			{
				return TOUCH_DIRECTION_UP;
			}
			else
			{
				return TOUCH_DIRECTION_DOWN;
			}
		}
	}
	
	
	void DestroyByChui()
	{
		// The cost is charged before the chain checks, so breaking a chain costs the same as
		// clearing the tile.
		UserManager.GetInstance().UseCorns(UserManager.GetInstance().CHUI_COST_CORNS);
		
		// Chain layers come off one at a time and the tile stays: Chain is removed and the tile
		// reported unchained, DChain drops to Chain1, and TChain drops to Chain2 with a rock
		// effect.
		if(StageManager.GetInstance().BackgroundBlockChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("DestroyByChui   chain1");
			DisableChain();
			StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);		
			GameEngine.GetInstance().NotifyCubeNChained(_xCo, _yCo, _type,gameObject);

			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_CHAIN_OUT, 100, 2);
			return;
		}
		else if(StageManager.GetInstance().BackgroundBlockDChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("DestroyByChui   d chain");
			EnableChain1();	
			StageManager.GetInstance().SetBackgroundChain1(_xCo, _yCo);
			
			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_CHAIN_OUT, 100, 2);
			return;
		}
		else if(StageManager.GetInstance().BackgroundBlockTChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("DestroyByChui   T chain");
			EnableChain2();	
			StageManager.GetInstance().SetBackgroundChain2(_xCo, _yCo);
			
			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);
			
			GameObject effect = Instantiate(DestroyRockPrefab) as GameObject;	
			effect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
			
			return;
		}
		
		GameObject destroyEffect = null;
		
		switch(_type)
		{
		case GameEngine.GAME_CUBE_TYPE1 :
			destroyEffect = Instantiate(DestroyEffectRed) as GameObject;	
			break;
		case GameEngine.GAME_CUBE_TYPE2 :
			destroyEffect = Instantiate(DestroyEffectPurple) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE3 :
			destroyEffect = Instantiate(DestroyEffectGreen) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE4 :
			destroyEffect = Instantiate(DestroyEffectYellow) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE5 :
			destroyEffect = Instantiate(DestroyEffectBlue) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE6 :
			destroyEffect = Instantiate(DestroyEffectOri) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE7 :
			destroyEffect = Instantiate(DestroyEffectOri) as GameObject;
			break;
		}
		
		destroyEffect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
		
		// Must run before SetCubeType, because InvokeCubeAttack reads _type and does nothing once
		// it is NONE.
		InvokeCubeAttack();
		
		SetCubeType(GameEngine.GAME_CUBE_NONE);
		
		MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_DESTROY, 100, 1);
		
		// Reports the current cell as both the cell and the origin, then removes the tile at once
		// with no countdown.
		GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, gameObject, _xCo, _yCo, true);
		
		Destroy(gameObject);
	}
	
	void NotifyDestroyed()
	{
		// Uses the cell saved by DestroyMe as the origin, so a cell change after DestroyMe does
		// not alter the reported origin.
		GameEngine.GetInstance().NotifyCubeDestroyed(_xCo, _yCo, gameObject, _lastCOX, _lastCOY, true);
		Destroy(gameObject);
	}
	
	
	bool InvokeDestroyEffect(bool destroying = false)
	{
		GameObject destroyEffect = null;
		
		// DestroyMe passes true, so that call does nothing and the real work waits for the effect
		// frame in Update.
		if(destroying)
		{
			return false;
		}	
		
		// Returns true when a chain layer takes the hit, peeling layers as DestroyByChui does.
		// False means the tile was set to NONE and Update removes it later.
		if(StageManager.GetInstance().BackgroundBlockChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("InvokeDestroyEffect   chain1");
			DisableChain();
			StageManager.GetInstance().SetBackgroundBlank(_xCo, _yCo);		
			GameEngine.GetInstance().NotifyCubeNChained(_xCo, _yCo, _type,gameObject);
			
			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_CHAIN_OUT, 100, 2);
			
			return true;
		}
		else if(StageManager.GetInstance().BackgroundBlockDChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("InvokeDestroyEffect   d chain");
			EnableChain1();	
			StageManager.GetInstance().SetBackgroundChain1(_xCo, _yCo);

			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_CHAIN_OUT, 100, 2);
			return true;
		}
		else if(StageManager.GetInstance().BackgroundBlockTChain(_xCo, _yCo))
		{
			//dead  chain
			Debug.Log("DestroyByChui   T chain");
			EnableChain2();	
			StageManager.GetInstance().SetBackgroundChain2(_xCo, _yCo);
			
			MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);
			
			GameObject effect = Instantiate(DestroyRockPrefab) as GameObject;	
			effect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
			
			return true;
		}
					
		switch(_type)
		{
		case GameEngine.GAME_CUBE_TYPE1 :
			destroyEffect = Instantiate(DestroyEffectRed) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE2 :
			destroyEffect = Instantiate(DestroyEffectPurple) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE3 :
			destroyEffect = Instantiate(DestroyEffectGreen) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE4 :
			destroyEffect = Instantiate(DestroyEffectYellow) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE5 :
			destroyEffect = Instantiate(DestroyEffectBlue) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE6 :
			destroyEffect = Instantiate(DestroyEffectOri) as GameObject;
			break;
		case GameEngine.GAME_CUBE_TYPE7 :
			destroyEffect = Instantiate(DestroyEffectOri) as GameObject;
			break;
		}
		
		destroyEffect.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
		
		InvokeCubeAttack();
		
		SetCubeType(GameEngine.GAME_CUBE_NONE);
		
			
		
		// Hands the effect to GameEngine while the tile itself stays on the board until
		// NotifyDestroyed.
		GameEngine.GetInstance().NotifyDestroying(_xCo, _yCo, destroyEffect);
		return false;	
	}

	void InvokeCubeAttack()	
	{
		GameObject bulet = null;
		
		// Only TYPE5 tiles fire; every other type returns without spawning anything.
		if(_type == GameEngine.GAME_CUBE_TYPE5)
		{
			bulet = Instantiate(GameEngine.GetInstance().cubeBuletFire) as GameObject;
		}
		else
		{
			return;
		}
		
		// Parented to the UI camera rather than the tile, so removing the tile leaves the bullet
		// alone. The scale is reset to 1 after parenting and the position is placed on the tile.
		bulet.transform.parent = UIManager.GetInstance().GetUICamera().transform;
		bulet.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		bulet.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f);
		
		ScoreBulet bss = (ScoreBulet)bulet.GetComponent(typeof(ScoreBulet));
		bss.SetScore(1);
	}
	
	public void SetOrignalPosition(Vector3 v)
	{
		// Starts a move toward the current cell at the base factor.
		_moving = true;
		_speedFactor = SPEED_FACTOR_STEP;
	}
	
	public void SetGameCoordinate(int x, int y)
	{
		_xCo = x;
		_yCo = y;

	}
	
	public void StartMove(float fast = 1)
	{
		StopSniff();
		_moving = true;
		// The fast argument scales the starting factor; for example, 2 starts the move at 2.4
		// instead of 1.2.
		_speedFactor = SPEED_FACTOR_STEP * fast;
		
	}
	
	public void StartFall()
	{
		_moving = true;
		_falling = true;
		_speedFactor = SPEED_FACTOR_STEP;
		// Reports the last resting cell, not the new target set by the fall methods.
		GameEngine.GetInstance().NotifyFalling(_prevCOX, _prevCOY, gameObject);
	}
	
	public float MoveSpeed
	{
		get
		{
			float speed;
			
			// One frame's step in local units is base speed times factor times frame time, and a
			// tenth of that for a clearing fall. For example, 600 × 1.2 × 0.016 s gives 11.52.
			// Each read then multiplies the factor by 1.2, so the getter changes state.
			if(_fallingClear)
			{
				speed = _moveSpeed * _speedFactor * Time.deltaTime /10;
			}
			else
			{
				speed = _moveSpeed * _speedFactor * Time.deltaTime;
			}


			_speedFactor = _speedFactor * SPEED_FACTOR_STEP;
			
			return speed;

		}
	}
	
	public void FallNLevel(int n)
	{
		// The fall speed stays in place for later moves of this tile, since only Start sets the
		// base speed.
		_moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();
		
		// Only the target cell changes here; the move begins PENDING_FALL_FRAME_COUNT frames later
		// in Update.
		_xCo -= n;
		_pendingFall = true;
		_pendingFallFrameCount = 0;
		StopSniff();
		
	}

	public void FallOneLevel()
	{
		_moveSpeed = GameEngine.GetInstance().GetCubeFallSpeed();
		
		_xCo -= 1;
		_pendingFall = true;
		_pendingFallFrameCount = 0;
		StopSniff();
		
	}
	
	public int GetCubeType()
	{
		return _type;
	}
	
	public void SetCubeType(int type)
	{
		_type = type;
		
		
		// Requires a child named Background with a UISprite, and a UIImageButton on this object.
		GameObject background = transform.FindChild("Background").gameObject;

		UIImageButton ib = (UIImageButton)gameObject.GetComponent(typeof(UIImageButton));	
		UISprite bis = (UISprite)background.GetComponent(typeof(UISprite));
		
		// One sprite name serves every button state and the background; any other type, including
		// NONE, removes the background sprite component.
		switch(_type)
		{
		case GameEngine.GAME_CUBE_TYPE1 :
			ib.normalSprite = "Cube1";
			ib.hoverSprite = "Cube1";
			ib.pressedSprite = "Cube1";
			
			bis.spriteName = "Cube1";
			break;
		case GameEngine.GAME_CUBE_TYPE2 :
			ib.normalSprite = "Cube2";
			ib.hoverSprite = "Cube2";
			ib.pressedSprite = "Cube2";
			
			bis.spriteName = "Cube2";
			break;
		case GameEngine.GAME_CUBE_TYPE3 :
			ib.normalSprite = "Cube3";
			ib.hoverSprite = "Cube3";
			ib.pressedSprite = "Cube3";
			
			bis.spriteName = "Cube3";
			break;
		case GameEngine.GAME_CUBE_TYPE4 :
			ib.normalSprite = "Cube4";
			ib.hoverSprite = "Cube4";
			ib.pressedSprite = "Cube4";
			
			bis.spriteName = "Cube4";
			break;
		case GameEngine.GAME_CUBE_TYPE5 :
			ib.normalSprite = "Cube5";
			ib.hoverSprite = "Cube5";
			ib.pressedSprite = "Cube5";
			
			bis.spriteName = "Cube5";
			break;
		case GameEngine.GAME_CUBE_TYPE6 :
			ib.normalSprite = "Cube6";
			ib.hoverSprite = "Cube6";
			ib.pressedSprite = "Cube6";
			
			bis.spriteName = "Cube6";
			break;
		case GameEngine.GAME_CUBE_TYPE7 :
			ib.normalSprite = "Cube7";
			ib.hoverSprite = "Cube7";
			ib.pressedSprite = "Cube7";
			
			bis.spriteName = "Cube7";
			break;
		default:
			Destroy(bis);
			break;
		}
		

	}
	
	public void EnableChain1()
	{
		// Shows the foreground overlay with a chain image; of these methods, only EnableChain3
		// sets it spinning.
		_foregroundSprite = (UISprite)transform.FindChild("ForeGround").GetComponent(typeof(UISprite));	
		_foregroundSprite.alpha = 1;
		_foregroundSprite.spriteName = "Chain1";	
		_rotation = false;
	}

	public void EnableChain2()
	{
		_foregroundSprite = (UISprite)transform.FindChild("ForeGround").GetComponent(typeof(UISprite));	
		_foregroundSprite.alpha = 1;
		_foregroundSprite.spriteName = "Chain2";	
		_rotation = false;
	}
	
	public void EnableChain3()
	{
		_foregroundSprite = (UISprite)transform.FindChild("ForeGround").GetComponent(typeof(UISprite));	
		_foregroundSprite.alpha = 1; 
		_foregroundSprite.spriteName = "Chain3";
		_rotation = true;
	}
	
	public void DisableChain()
	{
		_foregroundSprite = (UISprite)transform.FindChild("ForeGround").GetComponent(typeof(UISprite));	
		// Hides the overlay by alpha instead of removing it, so the Enable methods can reuse it.
		_foregroundSprite.alpha = 0;
		
	}
	
	public void DestroyMeIm()
	{
		// Removes the tile at once, with no effect and no report to GameEngine.
		if(gameObject!=null)
		{
			Destroy (gameObject);
		}
	}
	
	/// <summary>
	/// A repeat call while pending keeps the larger delay until the destroy effect has fired, and
	/// leaves the recorded cell and position as they were.
	/// </summary>
	public void DestroyMe(int delayFrames)
	{
		// The first call records the cell and position and starts the count at 0. For example,
		// DestroyMe(2) then DestroyMe(4) at frame 1 gives 1 < 3 and 4 > 2, so the effect moves to
		// frame 5 and removal to frame 9.
		StopSniff();
		if(_pendingDestroy)
		{
			if(delayFrames > _delayFrames && _pendingDestroyFrameCount < PENDING_DESTROY_FRAME_COUNT + _delayFrames)
			{
				_delayFrames = delayFrames;
			}
			return;
		}
		
		_delayFrames = delayFrames;
		
		_lastCOX = _xCo;
		_lastCOY = _yCo;
		
		_pendingDestroy = true;
		lastPosition = transform.localPosition;
		
		_pendingDestroyFrameCount = 0;
		
		InvokeDestroyEffect(true);
	}
	
	public void FallClear()
	{
		// The current speed factor is kept, so the drop starts at whatever pace the last move
		// reached.
		_fallingClear = true;
		_moving = true;
		
	}
	
	public int GetCOX()
	{
		return _xCo;
	}
	
	public int GetCOY()
	{
		return _yCo;
	}
	
	public bool IsMoving()
	{
		return _moving;
	}
	
	public bool IsDestroying()
	{
		// True for the whole countdown, including the frames before a chain decides whether the
		// tile survives.
		return _pendingDestroy;
	}
	
	public bool IsFalling()
	{
		// A requested fall counts as falling during its waiting frames.
		return (_falling || _pendingFall);
	}
	
	public int GetPrevX()
	{
		return _prevCOX;
	}
	
	public int GetPrevY()
	{
		return _prevCOY;
	}
	
}
