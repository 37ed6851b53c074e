/*
 * Runs one round of a grid puzzle in Unity. It lays out background tiles and cube objects,
 * destroys 4-connected groups of three or more same-type cubes on click, drops the cubes above
 * each gap and spawns new ones from above, and wears down walls next to destroyed cubes. The
 * integer grid _data and the object grid _cubeData, indexed [x, y] with x rising upward, hold the
 * shared board state; GameCube objects report back through CubeAtPosition and the Notify methods
 * as they land, fall or vanish. GameStart or GameReinit must run first. Update then fills the
 * board row by row and drives the clock, pending win or loss, the clear sweep and the time bonus.
 */
using UnityEngine;
using System.Collections;
using System;


public class GameEngine: MonoBehaviour
{

    //game related 
    //game cube types
    const int GAME_CUBE_SWITCHING = -2;
    /// <summary>
    /// Together with GAME_CUBE_SWITCHING above, these negative markers are written into _data while
    /// a cell is mid-swap or its cube is being destroyed. Being below GAME_CUBE_NONE, they never
    /// equal a real cube type, so matching and drop counting treat such cells as neither empty nor
    /// matchable.
    /// </summary>
    const int GAME_CUBE_DESTROYING = -1;

    /// <summary>
    /// Cube types are the values 1 to 7 stored in _data, and 0 means the cell holds no cube.
    /// GenerateRandomType draws from 1 up to _cubeTypeCount.
    /// </summary>
    public const int GAME_CUBE_NONE = 0;
    public const int GAME_CUBE_TYPE1 = 1;
    public const int GAME_CUBE_TYPE2 = 2;
    public const int GAME_CUBE_TYPE3 = 3;
    public const int GAME_CUBE_TYPE4 = 4;
    public const int GAME_CUBE_TYPE5 = 5;
    public const int GAME_CUBE_TYPE6 = 6;
    public const int GAME_CUBE_TYPE7 = 7;

    /// <summary>
    /// The element names reuse the values 1 to 7 of the numbered types, so GAME_CUBE_FIRE and
    /// GAME_CUBE_TYPE1 are the same type value in _data.
    /// </summary>
    public const int GAME_CUBE_FIRE = 1;
    public const int GAME_CUBE_WATER = 2;
    public const int GAME_CUBE_METAL = 3;
    public const int GAME_CUBE_WOOD = 4;
    public const int GAME_CUBE_STONE = 5;
    public const int GAME_CUBE_BLACK = 6;
    public const int GAME_CUBE_LIGHT = 7;
    /// <summary>
    /// Set in Start and returned by GetInstance, so the last GameEngine to run Start is the one
    /// other scripts reach.
    /// </summary>
    static GameEngine _instance;


    /// <summary>
    /// Height, in game-panel local units, at which new cubes appear before they move down to their
    /// target cell.
    /// </summary>
    const int BIRTH_PLACE_OFFSET = 800;

    //Game states
    const int GAME_STATE_NONE = 0;
    /// <summary>
    /// INIT means Update is still filling the board one row per frame, and
    /// CheckIfCanEliminateBlocks answers true while in it so no rebuild starts mid-fill. READY is
    /// entered when the last row is placed.
    /// </summary>
    const int GAME_STATE_INIT = 1;
    const int GAME_STATE_READY = 2;
    const int GAME_STATE_DISTROYING = 3;
    const int GAME_STATE_OVER = 4;

    /// <summary>
    /// Frame gap between fill steps during INIT. With 1, the modulo test in Update passes every
    /// frame, so a row is filled on every frame.
    /// </summary>
    const int GAME_INIT_FRMAE_GAP = 1;
    /// <summary>
    /// With a gap of 1, every frame of the clear sweep releases clearPerFrame cubes, and
    /// _gameClearIndex divided by the gap is simply the next index into allCubes.
    /// </summary>
    const int GAME_CLEAR_GAP = 1;
    const int GAME_CLEAR_FRAME_COUNTS = 200;

    /// <summary>
    /// Frames Update waits after a loss or victory becomes pending before handing the result to
    /// GameView. The counter must exceed 10, so the call happens on the eleventh counted frame.
    /// </summary>
    const int GAME_OVER_PENDING_FRAMES = 10;

    //hint directions
    public const int HINT_DRECTION_LEFT = 1;
    /// <summary>
    /// Directions stored by StoreHint. DOWN means the cube at the hint cell would go to x - 1, UP
    /// to x + 1, LEFT to y - 1 and RIGHT to y + 1, matching how NotifyCubeDragged maps touch
    /// directions.
    /// </summary>
    public const int HINT_DRECTION_RIGHT = 2;
    public const int HINT_DRECTION_UP = 3;
    public const int HINT_DRECTION_DOWN = 4;

    /// <summary>
    /// Frames counted by CheckInterstitial after the app resumes before _pendingDisplayInterstitial
    /// is cleared again.
    /// </summary>
    const int INTERSTITIAL_GAP_FRAMES = 20;
    /// <summary>
    /// Number of frames the game and background panels jitter after GamePanelShake.
    /// </summary>
    const int SHAKE_FRAME_COUNT = 10;


    /// <summary>
    /// Count of cells along y, the horizontal index; row is the count along x, the vertical index.
    /// Every grid array is sized [row, colum], so x must stay below row and y below colum.
    /// </summary>
    public int colum;
    public int row;
    /// <summary>
    /// Tile size in panel units. GetCubePosition puts cube centres half a tile into each cell, and
    /// spawn heights grow by tileWidth per cube in flight.
    /// </summary>
    public float tileWidth;
    public float tileHeight;
    /// <summary>
    /// Number of cube types in play. Start caps it at 7 and GameStart sets it again for each round.
    /// </summary>
    public int _cubeTypeCount;
    /// <summary>
    /// Returned by both GetCubeMoveSpeed and GetCubeFallSpeed, so moving and falling cubes share
    /// this one speed.
    /// </summary>
    public float _cubeMoveSpeed;
    public GameObject cubePrefab = null;
    public GameObject cubeFocusPrefab = null;
    public GameObject cubeBackgroundPrefab = null;
    /// <summary>
    /// When set, GenerateGameBackground also adds a CubeTestScript tile for every cell and passes
    /// it the cell coordinates.
    /// </summary>
    private bool testCube = false;
    public GameObject cubeTestPrefab = null;
    public GameObject cubeBuletFire = null;
    public GameObject cubeBuletWater = null;
    public GameObject cubeBuletStone = null;
    public GameObject cubeBuletMetal = null;
    public GameObject cubeBuletWood = null;
    public GameObject cubeBuletBlack = null;
    public GameObject cubeBuletLight = null;

    public GameObject fireAttackEffectPrefab = null;
    public GameObject waterAttackEffectPrefab = null;
    public GameObject woodHealEffectPrefab = null;

    public GameObject metalAttackEffectPrefab = null;
    public GameObject stoneAttackEffectPrefab = null;
    public GameObject blackAttackEffectPrefab = null;
    public GameObject lightAttackEffectPrefab = null;
    public GameObject magicColumPrefab = null;
    public GameObject magicRowPrefab = null;
    public GameObject magicSquarePrefab = null;
    public GameObject magicAllPrefab = null;
    public GameObject magicTimePrefab = null;
    public GameObject magicScoreFactorPrefab = null;


  

    //game play, time limited or normal
    public bool timeMode = false;
    /// <summary>
    /// Round length in seconds. GameStart overwrites the inspector value with 300, 420 or 600, and
    /// every clock check compares elapsed milliseconds with timeLimit * 1000.
    /// </summary>
    public int timeLimit = 100;

    UIPanel _gamePanel = null;
    UIPanel _backgroundPanel = null;

    /// <summary>
    /// Chooses between the distinct gold background sprites and the plain background sprite for
    /// gold cells, both when the board is built and when a destroyed cube turns its cell gold.
    /// </summary>
    public bool SJQMode = true;
    public GameObject DestroyWallEffectPrefab = null;

    /// <summary>
    /// Holds the character sprites. GenerateGameBackground shows it and DestroyGameBackground hides
    /// it.
    /// </summary>
    public UIPanel _background1Panel = null;

    /// <summary>
    /// Per-cell cube type (1 to 7), GAME_CUBE_NONE for an empty cell, or one of the negative
    /// markers. Indexed [x, y] with x from 0 at the bottom to row - 1 at the top.
    /// </summary>
    int[,] _data = null;

    /// <summary>
    /// Per-cell cube object, kept next to _data. A slot can be null while its cube is in flight,
    /// because NotifyFalling clears the old slot and CubeAtPosition fills the landing one.
    /// </summary>
    GameObject[,] _cubeData = null;
    /// <summary>
    /// Background tile per cell, created by GenerateGameBackground. Its sprite is swapped as walls
    /// break and cells turn gold or blank.
    /// </summary>
    GameObject[,] _backgroundBlock = null;

    /// <summary>
    /// Target cell of the last drag into an empty cell. CubeAtPosition uses it to let that cube
    /// keep dropping if it lands above a gap.
    /// </summary>
    int _moveCubeX = 0;
    int _moveCubeY = 0;
    bool _moveCubeFlag = false;

   
    //game state
    int _gameState = GAME_STATE_NONE;


    //game state init
    int _gameInitIndexX = 0;
    /// <summary>
    /// Fill cursor for the INIT state: _gameInitIndexX walks rows and _gameInitIndexY walks
    /// columns. InitCubeData resets both to 0 along with the frame counter.
    /// </summary>
    int _gameInitIndexY = 0;
    int _gameInitFrameIndex = 0;

    /// <summary>
    /// Columns waiting for a spawned cube. Update dequeues one per frame and spawns it with
    /// birthOneCubeDo.
    /// </summary>
    Queue birthQueue = null;
    int birthQueueIndex = 0;
	

    /// <summary>
    /// Spawned cubes still in flight. Their count lifts each new spawn one tile higher, so cubes
    /// spawned together do not overlap. CubeAtPosition removes a cube when it lands.
    /// </summary>
    ArrayList  fallingCubes ;
    /// <summary>
    /// Every live cube object. FallOneLevel, FallNLevel, HaveMovingCubes, FixColum and the clear
    /// sweep all iterate it, and its count caps spawning. NotifyCubeDestroyed removes cubes from
    /// it.
    /// </summary>
    ArrayList   allCubes ;
    /// <summary>
    /// Cubes of the last matchable group found by CheckIfCanEliminateBlocks, shown by ShowHintEx.
    /// </summary>
    ArrayList hintCubes ;
    
    /// <summary>
    /// Cell last pressed or clicked, or -1 when none. NotifyCubeDragged measures the drag target
    /// from this cell, not from the coordinates it is given.
    /// </summary>
    int _pressedCubeX;
    int _pressedCubeY;

    int _draggedCubeX;
    int _draggedCubeY;

    /// <summary>
    /// True from Switch or ReSwitch until both swapped cubes have landed. Clicks, drags and the
    /// no-move check wait while it is set.
    /// </summary>
    bool _switching = false;
    int _switchingCube1X;
    int _switchingCube1Y;

    int _switchingCube2X;
    int _switchingCube2Y;

    /// <summary>
    /// Number of swapped cubes that have landed so far, counted up to two in CubeAtPosition.
    /// </summary>
    int _switchingCount;

    /// <summary>
    /// Whether the current swap may stand. If it is still false when both cubes land, ReSwitch
    /// swaps them back.
    /// </summary>
    bool _switchingPass = false;
    bool _gamePause = false;

    //game state
    bool _gamePlaying = false;
    bool _gameClear = false;

    /// <summary>
    /// Set when the clear sweep ends. Update then turns _timeBonusValue into corns until it reaches
    /// zero.
    /// </summary>
    bool _timeBonus = false;
    
    int _timeBonusStep = 1;
    int _timeBonusFrameGap = 1;
    /// <summary>
    /// Seconds left on the clock at the moment victory became pending. GameVictoryPending sets it
    /// and the time bonus counts it down.
    /// </summary>
    int _timeBonusValue = 0;

    /// <summary>
    /// Recomputed every frame from the frame time; see Update.
    /// </summary>
    int timeBonusFrame = 3;
    int clearPerFrame = 3;

    int _timeFrameIndex = 0;

    /// <summary>
    /// Set by GameVictoryPending and cleared by GameStart. While set, NotifyCubeDragged refuses
    /// drags.
    /// </summary>
    bool _gamePendingV = false;

    /// <summary>
    /// Position reached by the clear sweep; divided by GAME_CLEAR_GAP it is the next index into
    /// allCubes.
    /// </summary>
    int _gameClearIndex = 0;
    int magicFactor = 1;

    /// <summary>
    /// Cell coordinates read and written through ChuiX and ChuiY. -1 means none, and turning
    /// ChuiMode off resets both.
    /// </summary>
    int chuiX = -1;
    int chuiY = -1;

    GameObject _cubeBackground = null;

    bool _pendingGameLose = false;
    bool _pendingGameVictory = false;

    /// <summary>
    /// Frames counted since a loss or victory became pending, reset to 0 whenever one is set.
    /// </summary>
    int _pendingFrameCount = 0;

    DateTime lastUpdateTime = new DateTime ();

    /// <summary>
    /// Round start time. Elapsed play time is computed as now minus this value, so pausing,
    /// penalties and bonuses all work by moving it instead of keeping a separate counter.
    /// </summary>
    DateTime _gameStartTime ;

    /// <summary>
    /// Moment GamePause was called. GameResume shifts _gameStartTime by the time since then.
    /// </summary>
    DateTime backupPauseTime;

    /// <summary>
    /// Target cell and direction of the last move hint found by CheckIfCanSwitch.
    /// </summary>
    int hintX ,  hintY , hintDirection;

    /// <summary>
    /// Set on Escape key down so that the action fires once, on the following key up.
    /// </summary>
    bool escPressed = false;

    bool _pausedByInterstitial = false;
    bool _pendingDisplayInterstitial = false;
    int _pendingDisplayInterstitialIndex = 0;

    /// <summary>
    /// While set, Update jitters both panels for SHAKE_FRAME_COUNT frames and then puts them back
    /// at the origin.
    /// </summary>
    bool gamePanelShake = false;
    int shakeIndex = 0;

    bool chuiMode=false;
    


    /// <summary>
    /// OnGUI can run several times per frame, so acting only on key up after a recorded key down
    /// gives one action per press. An open message window takes the press first and is closed.
    /// Otherwise the game view pauses, the secondary views return to the greeting view, and the
    /// greeting view asks whether to quit.
    /// </summary>
    private void OnGUI()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            escPressed = true;

        if (UnityEngine.Input.GetKeyUp(KeyCode.Escape) && escPressed)
        {
            escPressed = false;

            if (MessageWindow.GetInstance().IsMessageWindowOn())
            {
                if (SettingManager.GetInstance().IsSEEnable())
                    SoundTool.PlaySoundSE2(MusicManager.GetInstance().buttonClick);

                MessageWindow.GetInstance().Hide();
                return;
            }

            // Views not listed here ignore Escape.
            switch (UIManager.GetInstance().CurrentView())
            {
                case UIManager.UI_VIEW_GAME:

                    if (SettingManager.GetInstance().IsSEEnable())
                        SoundTool.PlaySoundSE2(MusicManager.GetInstance().buttonClick);

                    GameView.GetInstance().GamePause();
                    break;
                case UIManager.UI_VIEW_PAUSE:
                case UIManager.UI_VIEW_RANK:
                case UIManager.UI_VIEW_HOWTOPLAY:
                case UIManager.UI_VIEW_STORE:
                case UIManager.UI_VIEW_SETTING:

                    if (SettingManager.GetInstance().IsSEEnable())
                        SoundTool.PlaySoundSE2(MusicManager.GetInstance().buttonClick);
                    UIManager.GetInstance().ShowView(UIManager.UI_VIEW_GREETING);
                    break;

                case UIManager.UI_VIEW_GREETING:

                    if (SettingManager.GetInstance().IsSEEnable())
                        SoundTool.PlaySoundSE2(MusicManager.GetInstance().buttonClick);

                    MessageWindow.GetInstance().ShowMessage("Tips", "Are you sure to quit game?", MessageWindow.MESSAGE_WINDOW_BUTTON_QUITGAME);

                    break;
            }
        }
    }



    /// <summary>
    /// Caches the singleton and the two panels under the "Anchor" child. The scene must provide
    /// Anchor/GamePanel and Anchor/BackgroundPanel, because the found objects are used directly.
    /// </summary>
    void Start()
    {
        _instance = this;

        _pendingGameLose = false;
        _pendingGameVictory = false;
        _pendingFrameCount = 0;

        GameObject anchor = transform.FindChild("Anchor").gameObject;

        _gamePanel = anchor.transform.FindChild("GamePanel").GetComponent(typeof(UIPanel)) as UIPanel;
        _backgroundPanel = anchor.transform.FindChild("BackgroundPanel").GetComponent(typeof(UIPanel)) as UIPanel;

        // Caps the type count at 7, since GenerateRandomType returns values up to _cubeTypeCount
        // and only seven types are defined.
        if (_cubeTypeCount > GAME_CUBE_TYPE7)
            _cubeTypeCount = GAME_CUBE_TYPE7;


        ToState(GAME_STATE_NONE);

        lastUpdateTime = DateTime.Now;

        // Raises Unity's frame-rate cap. Several per-frame amounts in Update scale with
        // Time.deltaTime, so they keep a similar pace at different frame rates.
        Application.targetFrameRate = 300;

        if (_background1Panel != null)
            _background1Panel.gameObject.active = false;
    }

    /// <summary>
    /// Counts frames after a resume. On the 21st call the pending flag is cleared, which stops
    /// Update from calling this again.
    /// </summary>
    void CheckInterstitial()
    {
        _pendingDisplayInterstitialIndex++;
        if (_pendingDisplayInterstitialIndex <= INTERSTITIAL_GAP_FRAMES)
            return;

        _pendingDisplayInterstitial = false;
    }

    public bool PausedByInterstitial
    {
        get
        {
            return _pausedByInterstitial;
        }
    }

   //OnPause () is opposite to OnResume ()

    void OnApplicationPause(bool pause)
    {
      
        UnityEngine.Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@  OnApplicationPause  GameENGINE  enter  pause=" + pause);
        
        // Only a resume (pause false) starts the interstitial countdown. Going to the background
        // does nothing here.
        if (pause)
        {
        }
        else
        {
            _pendingDisplayInterstitial = true;
            _pendingDisplayInterstitialIndex = 0;
        }
        
    }

    

    /// <summary>
    /// Starts the clear sweep from the first cube in allCubes. Update then runs the sweep each
    /// frame ahead of the play logic.
    /// </summary>
    public void GameClear()
    {
        _gameClearIndex = 0;
        _gameClear = true;

    }

    // Update is called once per frame
    void Update()
    {


        // Steps in Update run in a fixed order. Shake and the interstitial counter always run.
        // Then the time bonus, clear sweep, pending loss and pending victory each end the frame
        // early, so the clock, board fill and spawning run only when none of them is active and
        // the game is not paused.
        if (gamePanelShake)
        {
            shakeIndex++;
            if (shakeIndex > SHAKE_FRAME_COUNT)
            {
                gamePanelShake = false;
                shakeIndex = 0;
                _gamePanel.transform.localPosition = new Vector3(0, 0, 0);
                _backgroundPanel.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                // Random x offset in [-3, 3] each frame with y left at 0. After SHAKE_FRAME_COUNT
                // frames both panels return to (0, 0, 0).
                _gamePanel.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3f, 3f), 0, 0);
                _backgroundPanel.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3f, 3f), 0, 0);
            }
        }

        if (_pendingDisplayInterstitial)
            CheckInterstitial();

        // Converts frame time into a per-frame step of 100 × deltaTime, at least 1. At 60 fps
        // (0.0167 s) it is 1, and at 20 fps (0.05 s) it is 5, so the bonus drains at about 100
        // units per second either way.
        timeBonusFrame = (int)(100 * Time.deltaTime); 
        if (timeBonusFrame < 1)
            timeBonusFrame = 1;

        if (_timeBonus)
        {
            _timeFrameIndex++;
            // _timeBonusFrameGap is 1, so this runs every frame.
            if (_timeFrameIndex % _timeBonusFrameGap == 0)
            {
                if (_timeBonusValue > 0)
                {
                    // Shows the remaining bonus seconds on the clock by passing the elapsed time
                    // that leaves exactly _timeBonusValue seconds. For example, limit 300 with 40
                    // left gives 260000 ms.
                    GameClock.GetInstance().UpdateTimeEx(this.timeLimit * 1000 - _timeBonusValue * 1000, timeLimit);

                    // With _timeBonusStep at 1, every value passes this test.
                    if (_timeBonusValue % _timeBonusStep == 0)
                    {
                       // The coin sound plays only when the frame index is a multiple of
                       // timeBonusFrame × 8, for example every 8 frames at 60 fps.
                       if (_timeFrameIndex % (timeBonusFrame*8) == 0)
                            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_CORNS, 100, 2);

                        // Each step awards as many corns as it removes seconds. At 60 fps, 40
                        // bonus seconds take 40 frames and give 40 corns.
                        UserManager.GetInstance().AddCorns(timeBonusFrame);
                    }
                    _timeBonusValue -= timeBonusFrame;

                }
                else
                {
                    // Once the value reaches zero or below, the bonus ends and GameView is told
                    // the clear has finished. Until then Update returns here every frame.
                    _timeBonus = false;

                    GameView.GetInstance().NotifyGameClearFinish();
                }
            }
            return;
        }



        // Cubes released per frame by the clear sweep: 80 × deltaTime, at least 1. At 60 fps that
        // is 1, and at 30 fps it is 2.
        clearPerFrame = (int)(80 * Time.deltaTime);
        if (clearPerFrame < 1)
            clearPerFrame = 1;

        

        if (_gameClear)
        {           
                if (_gameClearIndex % GAME_CLEAR_GAP == 0)
                {
                    GameObject aCube;
                    GameCube cube;
                    for (int i = 0; i < clearPerFrame; i++)
                    {

                        // While the index is inside allCubes, the cube there starts its clear
                        // fall. Past the end, the sweep hands over to the time bonus. For example,
                        // 50 cubes at 1 per frame take 50 frames before the bonus starts.
                        if (_gameClearIndex / GAME_CLEAR_GAP < allCubes.Count)
                        {
                            aCube = (GameObject)allCubes[_gameClearIndex / GAME_CLEAR_GAP];
                            cube = aCube.GetComponent(typeof(GameCube)) as GameCube;
                            cube.FallClear();
                        }
                        else
                        {
                            _gameClear = false;
                            _timeBonus = true;
                            _timeFrameIndex = 0;
                        }
                        _gameClearIndex++;
                    }
                }
            return;
        }


        if (this._pendingGameLose)
        {

            // In timeMode a pending loss holds Update here every frame without counting, so
            // StageLose is not reached through this path.
            if ( this.timeMode)
            {
                return;
            }

            _pendingFrameCount++;
            if (_pendingFrameCount > GAME_OVER_PENDING_FRAMES)
            {
                _pendingGameLose = false;
                GameView.GetInstance().StageLose();
            }
            return;
        }
        // After the same wait as a loss, victory is reported, the voice plays and _gamePlaying is
        // cleared so the clock update below stops.
        if (this._pendingGameVictory)
        {

            _pendingFrameCount++;
            if (_pendingFrameCount > GAME_OVER_PENDING_FRAMES)
            {
                _pendingGameVictory = false;
                GameView.GetInstance().StageVictory();
                MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STAGE_COMPLETE, 100, 1);
                _gamePlaying = false;
            }
            return;
        }

        // A pause freezes everything below: the clock, the board fill and spawning from the birth
        // queue.
        if (_gamePause == true)
            return;

        if (_gamePlaying == true && _gamePause==false && _timeBonus ==false && _pendingGameVictory ==false)
        {

            DateTime timeNow = System.DateTime.Now;
            // Elapsed play time in milliseconds. Times past timeLimit × 1000 end the round as a
            // loss; with a limit of 300 that happens once more than 300000 ms have passed.
            double gamePlayTime = timeNow.Subtract(_gameStartTime).TotalMilliseconds;

            GameClock.GetInstance().UpdateTime(gamePlayTime, this.timeLimit);
            if (gamePlayTime > (this.timeLimit * 1000))
            {

                // The guard makes TimeUp fire once, and clearing _gamePlaying stops this block on
                // later frames.
                if (_pendingGameLose == false && _pendingGameVictory == false)
                {
                    _pendingGameLose = true;
                    _pendingFrameCount = 0;
                    GameView.GetInstance().TimeUp();


                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_GAME_OVER, 100, 1);
                    _gamePlaying = false;
                }
            }
        }


        // Board fill. On each frame the inner loop runs colum times and moves the cursor one cell
        // each time, so exactly one row is handled per frame and _gameInitIndexY wraps once, at
        // the end of that row.
        if (InState(GAME_STATE_INIT))
        {
            //slow falling down
            if (_gameInitFrameIndex % GAME_INIT_FRMAE_GAP == 0)
            {
                GameObject cubeobj;
                GameCube cube;
                int type;

                for (int i = 0; i < colum; i++)
                {
                    // Wall cells get no cube but still advance the cursor.
                    if (StageManager.GetInstance().BackgroundBlockWall(this._gameInitIndexX, this._gameInitIndexY) == false)
                    {
                        type = GenerateRandomType();
                        cubeobj = Instantiate(cubePrefab) as GameObject;
                        cubeobj.transform.parent = _gamePanel.transform;
                        cubeobj.transform.localScale = new Vector3(1, 1, 1);
                        // The cube is created at its own cell's position and told to move there,
                        // so it appears in place rather than dropping in from the spawn height.
                        cubeobj.transform.localPosition = GetCubePosition(this._gameInitIndexX, this._gameInitIndexY);
                        cube = cubeobj.GetComponent(typeof(GameCube)) as GameCube;
                        cube.SetGameCoordinate(this._gameInitIndexX, this._gameInitIndexY);
                        cube.StartMove(1.0f);
                        cube.SetCubeType(type);



                        // At most one chain flag applies. Chain, DChain and TChain are tested in
                        // that order.
                        if (StageManager.GetInstance().BackgroundBlockChain(this._gameInitIndexX, this._gameInitIndexY) == true)
                        {
                            cube.EnableChain1();
                        }
                        else if (StageManager.GetInstance().BackgroundBlockDChain(this._gameInitIndexX, this._gameInitIndexY) == true)
                        {
                            cube.EnableChain2();
                        }
                        else if (StageManager.GetInstance().BackgroundBlockTChain(this._gameInitIndexX, this._gameInitIndexY) == true)
                        {
                            cube.EnableChain3();
                        }


                        // The cube is added to allCubes here; _data and _cubeData are not written
                        // in this loop.
                        allCubes.Add(cubeobj);
                    }

                    {
                        this._gameInitIndexY++;
                        if (_gameInitIndexY >= (this.colum))
                        {
                            _gameInitIndexY = 0;
                            _gameInitIndexX++;
                        }
                        // After the last row the state becomes READY. If no group of three exists
                        // on the finished board, GameReinit discards it and the fill starts again.
                        if (_gameInitIndexX >= (this.row))
                        {
                            ToState(GAME_STATE_READY);

                            if (CheckIfCanEliminateBlocks() == false)
                            {
                                UnityEngine.Debug.Log("There is no swich you can do. Should restart this game!!!");
                                GameReinit();

                            }

                        }

                    }


                }
            }
            _gameInitFrameIndex++;
        }


        //birth one cube

        if (birthQueue != null && birthQueue.Count > 0)
        {
            UnityEngine.Debug.Log("birthQueueIndex=" + birthQueueIndex);

            birthQueueIndex++;
            // GAME_STATE_INIT is 1, so this remainder is always zero and one queued column is
            // spawned per frame.
            if ((birthQueueIndex) % GAME_STATE_INIT == 0)
            {
                
                   // The queue holds boxed column indices added by birthOneCube.
                   int i = (int)(birthQueue.Dequeue());
                birthOneCubeDo(i);
            }
        }
    }


   
    

    /// <summary>
    /// Returns the instance registered in Start, or null before any Start has run.
    /// </summary>
    public static GameEngine GetInstance()
    {
        return _instance;
    }

    
    /// <summary>
    /// True from GameStart until time runs out, victory is reported or GameDestroy runs.
    /// </summary>
    public bool GameTimePlaying()
    {
        return _gamePlaying;
    }

    /// <summary>
    /// Non-short-circuit OR of the two pending flags. It is true while either outcome waits out its
    /// frames in Update.
    /// </summary>
    public bool GamePendingEnd()
    {
        return this._pendingGameLose | this._pendingGameVictory;
    }


    /// <summary>
    /// The first pending outcome wins: a second call, or a later victory call, does nothing. The
    /// game is also paused, but the pending-loss branch in Update comes before the pause check, so
    /// the countdown to StageLose still runs.
    /// </summary>
    public void GameLosePending()
    {

        if ( this._pendingGameLose ||  this._pendingGameVictory)
            return;

        this._pendingFrameCount = 0;
        this._pendingGameLose = true;

        GamePause();
    }

    /// <summary>
    /// Records the seconds left for the time bonus, using whole seconds played. For example, limit
    /// 300 and 245.6 s played gives 300 - 245 = 55. Unlike a loss, this does not pause the game.
    /// </summary>
    public void GameVictoryPending()
    {
        if ( this._pendingGameLose || this._pendingGameVictory)
            return;

        this._pendingFrameCount = 0;
        this._pendingGameVictory = true;

        this._gamePendingV = true;

        DateTime timeNow = System.DateTime.Now;
        double gamePlayTime = timeNow.Subtract(_gameStartTime).TotalMilliseconds;
        _timeBonusValue = this.timeLimit - ((int)(gamePlayTime / 1000));
    }


    /// <summary>
    /// Rebuilds the board without touching the clock. Cube objects under the game panel are
    /// destroyed at once, the background is rebuilt, and the grids are reset so Update refills the
    /// board in the INIT state.
    /// </summary>
    public void GameReinit()
    {
        //remove all game objects
        int childCount = _gamePanel.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject childIm = _gamePanel.transform.GetChild(i).gameObject;
            if (childIm == null)
                continue;
            GameCube cube = childIm.GetComponent(typeof(GameCube)) as GameCube;
            if (cube != null)
            {
                cube.DestroyMeIm();
            }
        }


      
            if (_cubeBackground != null)
                Destroy(_cubeBackground);

        DestroyGameBackground();

        // The state goes to INIT before the rebuild, so checks that run in between treat the board
        // as still filling.
        ToState(GAME_STATE_INIT);

        GenerateGameBackground();

        InitCubeData();
        InitCubeFocus();

        

    }

    /// <summary>
    /// Sets up a new round: type count from the stage, time limit from purchases, INIT state, stage
    /// data, background, skills and fresh grids. Update then fills the board.
    /// </summary>
    public void GameStart()
    {
	    if (StageManager.GetInstance().CurrentStage <= 1)
		    _cubeTypeCount = GAME_CUBE_TYPE5;
	    else if ( StageManager.GetInstance().CurrentStage <= 40)
		    _cubeTypeCount = GAME_CUBE_TYPE6;
	    else 
		    _cubeTypeCount = GAME_CUBE_TYPE7;

        _cubeTypeCount=GAME_CUBE_TYPE5;

        // The base is 300 s; Plus2Min makes it 420 and Plus5Min makes it 600. Plus5Min is checked
        // last, so with both flags the limit is 600.
        timeLimit = 300;
        if(UserManager.GetInstance().Plus2Min == true)
        {
            timeLimit = 120 + 300;

        }
        if(UserManager.GetInstance().Plus5Min == true)
        {
            timeLimit = 600;
        }
        StageCompletePanel.GetInstance().Show(false);
        ToState(GAME_STATE_INIT);

        // Start timing the round unless one is already playing
        if (_gamePlaying == false)
            _gameStartTime = DateTime.Now;

        // Clears the pause and a pending loss and marks the round as playing, so the clock check
        // in Update starts on the next frame.
        _gamePause = false;

        _pendingGameLose = false;
        _gamePlaying = true;

        _gamePendingV = false;


        // Stage data is reloaded before GenerateGameBackground, because the background sprites are
        // chosen from it.
        StageManager.GetInstance().ReInitStageData(GameView.GetInstance().Stage);

        GenerateGameBackground();

        SkillManager.GetInstance().InitSkill();
        InitCubeData();
        InitCubeFocus();
    }


    void InitCubeFocus()
    {
    }

    /// <summary>
    /// Allocates new grids, queue and lists and rewinds the fill cursor and the pressed cell. Every
    /// cell starts as GAME_CUBE_NONE with a null object.
    /// </summary>
    void InitCubeData()
    {
        _data = new int[row, colum];
        _cubeData = new GameObject[row, colum];

        birthQueue = new Queue();

        fallingCubes = new ArrayList();
        allCubes = new ArrayList();
        hintCubes = new ArrayList();

        this._gameInitIndexX = 0;
        this._gameInitIndexY = 0;
        this._gameInitFrameIndex = 0;

        _pressedCubeX = -1;
        _pressedCubeY = -1;

    }

    /// <summary>
    /// Returns the previous state; the callers here ignore it.
    /// </summary>
    int ToState(int newState)
    {
        int oldState = _gameState;
        _gameState = newState;
        return oldState;
    }

    bool InState(int state)
    {
        return _gameState == state;
    }


    /// <summary>
    /// Places an object at the spawn height above column yCo. The x formula (yCo + 1) × tileWidth -
    /// tileWidth / 2 equals GetCubePosition's yCo × tileWidth + tileWidth / 2.
    /// </summary>
    void SetBirthPlace(GameObject obj, int xCo, int yCo)
    {
        obj.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2.0f, BIRTH_PLACE_OFFSET, 0);
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so this yields 1 to
    /// _cubeTypeCount; with 5 types it returns a value from 1 to 5.
    /// </summary>
    int GenerateRandomType()
    {

        return UnityEngine.Random.Range(1, _cubeTypeCount + 1);
    }

    /// <summary>
    /// Plays the combo sound for the current factor as a side effect, then returns the factor. A
    /// factor of 2 is silent, 3 to 6 each have their own clip, 7 to 20 share one clip, and any
    /// other value plays nothing.
    /// </summary>
    public int GetMagicFactor()
    {
        switch (magicFactor)
        {
            case 2:
                break;
            case 3:
                MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMBO_3, 100, 3);
                break;
            case 4:
                MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMBO_4, 100, 3);
                break;
            case 5:
                MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMBO_5, 100, 3);
                break;
            case 6:
                MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMBO_6, 100, 3);
                break;
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
                MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_COMBO_7, 100, 3);
                break;
        }
        return magicFactor;
    }

    /// <summary>
    /// Returns false for every cell, so CubeAtPosition always takes its no-disappear path.
    /// </summary>
    bool CheckDisappear(int xCo, int yCo)
    {
        return false;
    }

    public void InvokeSkillMagic(int xCo, int yCo, int type)
    {
        UnityEngine.Debug.Log("Invoke skill type="+type);
    }

    /// <summary>
    /// Takes time off by moving _gameStartTime earlier. Nothing happens with 3 or fewer whole
    /// seconds left, and the cut is clamped to what remains. For example, limit 300 with 290.4 s
    /// played leaves 10 s; MinusTime(3) makes elapsed 293.4 s, leaving 6.6 s.
    /// </summary>
    public void MinusTime(float second)
    {

        DateTime timeNow = System.DateTime.Now;
        double gamePlayTime = timeNow.Subtract(_gameStartTime).TotalMilliseconds;
        int currentTime = (int)(gamePlayTime / 1000.0);
        int remainSecond = this.timeLimit-currentTime;

        if(remainSecond <= 3)
        {
            return;
        }

         if(remainSecond < second)
        {
            second = remainSecond;
        }

         _gameStartTime = _gameStartTime.AddSeconds(-second);
    }

    /// <summary>
    /// Gives time back by moving _gameStartTime later, capped at the whole seconds already played,
    /// so elapsed time cannot go below zero. With 20.7 s played, AddTime(30) adds 20 s and leaves
    /// 0.7 s elapsed.
    /// </summary>
    public void AddTime(float second)
    {
        DateTime timeNow = System.DateTime.Now;
        double gamePlayTime = timeNow.Subtract(_gameStartTime).TotalMilliseconds;
        int currentTime = (int)(gamePlayTime / 1000.0);

        if (second > currentTime)
        {
            second = currentTime;
        }

        _gameStartTime = _gameStartTime.AddSeconds( second);

        MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_MAGIC_CLOCK, 100, 3);
    }

    /// <summary>
    /// True only when a pressed cell exists and (xCo, yCo) is one of its four direct neighbours, at
    /// Manhattan distance 1. The pressed cell itself and diagonal cells give false.
    /// </summary>
    bool CheckCanMove(int xCo, int yCo)
    {
        if (_pressedCubeX == xCo && _pressedCubeY == yCo)
            return false;
        if (_pressedCubeX >= 0 && _pressedCubeY >= 0)
        {

            if (Mathf.Abs(xCo - _pressedCubeX) + Mathf.Abs(yCo - _pressedCubeY) == 1)
            {
                return true;
            }

        }
        return false;
    }

    // break clear  return breakNum
    int CheckBlocksMatch(int xCo, int yCo, int type)
    {
        // Recursive flood fill over the four neighbours that counts connected cubes of the given
        // type. GameCube.Focus marks visited cubes so each is counted once. The marks stay set
        // afterwards, so callers either destroy the marked cubes or call ClearSelection. For
        // example, three same-type cubes in an L return 3.
        int breakNum = 0;
        if (xCo < 0 || xCo >= row)
        {
            return breakNum;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return breakNum;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return breakNum;
        }

        GameCube thisCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        // Empty cells and cells holding a switching or destroying marker never equal a real type,
        // so they end the fill.
        if (_data[xCo, yCo] != type)
        {
            return breakNum;
        }
        if (thisCube.Focus == true)
        {
            return breakNum;
        }


        breakNum++;
        thisCube.Focus = true;

        breakNum = breakNum + CheckBlocksMatch(xCo - 1, yCo, type);
        breakNum = breakNum + CheckBlocksMatch(xCo + 1, yCo, type);
        breakNum = breakNum + CheckBlocksMatch(xCo, yCo - 1, type);
        breakNum = breakNum + CheckBlocksMatch(xCo, yCo + 1, type);
        return breakNum;
    }

    /// <summary>
    /// Destroys every cube whose Focus flag was set by the preceding CheckBlocksMatch. Groups of 6
    /// or more also play one of three voice lines chosen at random; Range(1, 4) yields 1 to 3.
    /// </summary>
    void DoElimination(int number)
    {
        GameCube cube;

        if (number >= 6)
        {
            int value = UnityEngine.Random.Range(1, 4);

            {
                switch (value)
                {
                    case 1:
                        MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_GREAT);
                        break;

                    case 2:
                        MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_AWESOME);
                        break;

                    case 3:
                        MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_GOOD_JOB);
                        break;

                    default :
                        MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_GOOD_JOB);
                        break;

                }
            }
        }
        // Scans the whole grid, so any Focus mark left over from an earlier fill would also be
        // destroyed. That is why unsuccessful fills are always followed by ClearSelection.
        for (int i = 0; i < row; i++)
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    cube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    if (cube.Focus)
                    {
                        DestroyCube(i, j);
                    }
                }
            }
        // On STAGE_1 a training step is shown on a wall cell. The break leaves only the inner
        // loop, so the step is shown for the first Wall1 or Wall2 cell of every row that has one.
        if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
        {
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < colum; j++)
                {
                    if ((StageManager.GetInstance().BackgroundBlockWall1(i, j) || StageManager.GetInstance().BackgroundBlockWall2(i, j)))
                    {

                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_3, this._backgroundBlock[i, j].transform);
                        break;
                    }
                }
            }
        }
    }


    //when click on cube
    public void ClearSelection()
    {
        // Resets Focus on every registered cube, undoing the visited marks left by
        // CheckBlocksMatch.
        GameCube cube;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    cube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    cube.Focus = false;
                }
            }
        }

    }

    /// <summary>
    /// Records the pressed cell for later drag handling; the cube object passed in is not used.
    /// </summary>
    public void NotifyPressCube(int xCo, int yCo, GameObject cube)
    {
        _pressedCubeX = xCo;
        _pressedCubeY = yCo;
    }

    /// <summary>
    /// Click handler. It ignores clicks while a swap runs, on a destroying cell, or while any cube
    /// moves; otherwise it flood-fills from the clicked cube. Three or more connected cubes are
    /// destroyed. Fewer cost 3 seconds through MinusTime, shake the panels and clear the fill
    /// marks. It returns false in every case.
    /// </summary>
    public bool NotifyClickCube(int xCo, int yCo, GameObject cube)
    {
        _pressedCubeX = xCo;
        _pressedCubeY = yCo;

        if (_switching == true)
            return false;

        if (ISDestroying(xCo, yCo))
            return false;

        if (HaveMovingCubes())
            return false;



        GameCube itemCube = cube.GetComponent(typeof(GameCube)) as GameCube;


        int breakNum = CheckBlocksMatch(xCo, yCo, itemCube.GetCubeType());


        if (breakNum >= 3)
        {
            DoElimination(breakNum);
        }
        else
        {
            GamePanelShake();

            ClearSelection();

            MinusTime(3);
            MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_WRONG_CLICK);

            FloatingTextManager.GetInstance().DisplayText("Wrong Click, - 3 second");
        }	//break clear

        return false;
    }

    /// <summary>
    /// Swaps the two cubes of a failed swap back. _switchingPass is set first, so when both cubes
    /// return CubeAtPosition ends the swap instead of reversing it again. Both cells stay marked
    /// GAME_CUBE_SWITCHING until the cubes land.
    /// </summary>
    void ReSwitch()
    {

        _switching = true;

        _switchingPass = true;

        _switchingCount = 0;

        if (_cubeData[_switchingCube1X, _switchingCube1Y] == null)
            return;
        if (_cubeData[_switchingCube2X, _switchingCube2Y] == null)
            return;

        GameCube cubeRe;

        cubeRe = _cubeData[_switchingCube1X, _switchingCube1Y].GetComponent(typeof(GameCube)) as GameCube;
        cubeRe.SetGameCoordinate(_switchingCube2X, _switchingCube2Y);
        cubeRe.StartMove(1.0f);
        _data[_switchingCube1X, _switchingCube1Y] = GAME_CUBE_SWITCHING;

        cubeRe = _cubeData[_switchingCube2X, _switchingCube2Y].GetComponent(typeof(GameCube)) as GameCube;
        cubeRe.SetGameCoordinate(_switchingCube1X, _switchingCube1Y);
        cubeRe.StartMove(1.0f);
        _data[_switchingCube2X, _switchingCube2Y] = GAME_CUBE_SWITCHING;

        ComboManager.GetInstance().Wrong();

    }

    /// <summary>
    /// Starts swapping the pressed cube with (xCo, yCo). Both cubes are retargeted and their cells
    /// marked as switching, and _switchingPass starts false, so the pair is reversed on landing
    /// unless something sets it. The pressed cube moves at factor 1.2 and the other at 1.0.
    /// </summary>
    void Switch(int xCo, int yCo)
    {

        if (_cubeData[_pressedCubeX, _pressedCubeY] == null || _cubeData[xCo, yCo] == null)
        {

            UnityEngine.Debug.Log("Switch   one null");
            return;
        }
        _switching = true;

        _switchingPass = false;

        _switchingCube1X = _pressedCubeX;
        _switchingCube1Y = _pressedCubeY;
        _switchingCube2X = xCo;
        _switchingCube2Y = yCo;
        _switchingCount = 0;

        GameCube pressedCube;


        pressedCube = _cubeData[_pressedCubeX, _pressedCubeY].GetComponent(typeof(GameCube)) as GameCube;
        pressedCube.SetGameCoordinate(xCo, yCo);
        pressedCube.StartMove(1.2f);
        _data[_pressedCubeX, _pressedCubeY] = GAME_CUBE_SWITCHING;


        pressedCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        pressedCube.SetGameCoordinate(_pressedCubeX, _pressedCubeY);
        pressedCube.StartMove(1.0f);
        _data[xCo, yCo] = GAME_CUBE_SWITCHING;

    }

    /// <summary>
    /// Out-of-range or empty cells are ignored. The GameCube carries out the destruction after
    /// delayFrames.
    /// </summary>
    void DestroyCube(int xCo, int yCo, int delayFrames = 0)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return;
        }
        GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;


        cube.DestroyMe(delayFrames);
    }

    /// <summary>
    /// True only for an in-range, registered, non-moving cube whose _data type equals type. Moving
    /// cubes therefore never count towards a possible line.
    /// </summary>
    bool IsCubeOfType(int xCo, int yCo, int type)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }


        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }
        GameCube thisCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (thisCube.IsMoving())
        {
            return false;
        }
        if (_data[xCo, yCo] != type)
        {
            return false;
        }

        return true;
    }



    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so walking the children by index up to
    /// the original childCount stays valid while they are marked.
    /// </summary>
    void DestroyGameBackground()
    {
        //remove all background
        int childCount = _backgroundPanel.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(_backgroundPanel.transform.GetChild(i).gameObject);
        }

        if(_background1Panel!=null)
           _background1Panel.gameObject.active = false;
    }

    /// <summary>
    /// No bounds check is made: x must be in [0, row) and y in [0, colum).
    /// </summary>
    public int GetCubeType(int x, int y)
    {
        return _data[x, y];
    }

    /// <summary>
    /// Shows the character panel with sprites chosen by the user's stage in tens; stage 25 gives
    /// character3 and character4. It then creates one background tile per cell, scaled to a tile
    /// and placed at (j × tileWidth, i × tileHeight) with z 1, behind cubes at z -0.5.
    /// </summary>
    void GenerateGameBackground()
    {

        if (_background1Panel != null)
            _background1Panel.gameObject.active = true;


        GameObject characterPanel = _background1Panel.transform.FindChild("Character-Panel").gameObject;
        UISprite character1 = characterPanel.transform.FindChild("character1").GetComponent(typeof(UISprite)) as UISprite;
        UISprite character2 = characterPanel.transform.FindChild("character2").GetComponent(typeof(UISprite)) as UISprite;

        character1.spriteName = "character" + (UserManager.GetInstance().Stage / 10 + 1);
        character2.spriteName = "character" + (UserManager.GetInstance().Stage / 10 + 2);

        character1.MarkAsChanged();
        character2.MarkAsChanged();

        
        _backgroundBlock = new GameObject[row,colum];


        int i, j;


        GameObject cube;
        for (i = 0; i < row; i++)
        {
            for (j = 0; j < colum; j++)
            {

                if (testCube == true)
                {
                    GameObject cubeTest = Instantiate(cubeTestPrefab) as GameObject;
                    cubeTest.transform.parent = _backgroundPanel.transform;
                    cubeTest.transform.localScale = new Vector3(48, 48, 1);
                    cubeTest.transform.localPosition = new Vector3(j * tileWidth, i * tileHeight, -4);

                    CubeTestScript test = cubeTest.GetComponent(typeof(CubeTestScript)) as CubeTestScript;
                    test.SetCoordinates(i,j);
                }

                cube = Instantiate(cubeBackgroundPrefab) as GameObject;

               
                _backgroundBlock[i, j] = cube;

                cube.transform.parent = _backgroundPanel.transform;

                cube.transform.localScale = new Vector3(tileWidth, tileHeight, 1);

                cube.transform.localPosition = new Vector3(j * tileWidth, i * tileHeight, 1);

                UISprite sprite = cube.GetComponent(typeof(UISprite)) as UISprite;

                // The order of tests matters. Wall1 and Wall2 are tested before the general wall
                // test, so they get visible sprites, while any other wall cell gets a tile with
                // alpha 0.
                if (StageManager.GetInstance().BackgroundBlockWall1(i, j) == true)
                {
                    sprite.spriteName = "cubeBackground7";
                    sprite.alpha = 1f;
                }
                else if (StageManager.GetInstance().BackgroundBlockWall2(i, j) == true)
                {
                    sprite.spriteName = "cubeBackground8" ;
                    sprite.alpha = 1f;

                }
                else if (StageManager.GetInstance().BackgroundBlockWall(i, j) == true)
                {

                    sprite.spriteName = "cubeBackground2";
                    sprite.alpha = 0f;
                }
                else if(StageManager.GetInstance().BackgroundBlockGold(i,j)==true)
                {
                    // SJQMode picks the gold sprite; otherwise gold cells use the plain tile.
                    if (SJQMode == true)
                        sprite.spriteName = "cubeBackground1";
                    else
                        sprite.spriteName = "cubeBackground" ;
                    sprite.alpha = 1f;
                    

                }
                else if (StageManager.GetInstance().BackgroundBlockBlank(i, j) == true)
                {
                    sprite.spriteName = "cubeBackground";
                    sprite.alpha = 1f;
                    

                }
                else if (StageManager.GetInstance().BackgroundBlockGold_H(i, j) == true)
                {
                    if (SJQMode == true)
                        sprite.spriteName = "cubeBackground2";
                    else
                        sprite.spriteName = "cubeBackground";
                        sprite.alpha = 1f;
                    
                }
                else
                {
                    sprite.spriteName = "cubeBackground";
                    sprite.alpha = 1f;
                   
                }


                // The negative depth keeps tiles drawn beneath the cubes.
                sprite.depth = -1;

            }
        }
    }

    /// <summary>
    /// Cell centre in panel space, with y as the horizontal index and x as the vertical one. With
    /// 60 × 60 tiles, cell (2, 3) is at (210, 150, -0.5).
    /// </summary>
    public Vector3 GetCubePosition(int x, int y)
    {
        return new Vector3(y * (tileWidth) + tileWidth / 2.0f, x * (tileHeight) +tileHeight/2.0f, -0.5f);
    }

    public float GetCubeMoveSpeed()
    {
        return _cubeMoveSpeed;
    }

    public float GetCubeFallSpeed()
    {
        return _cubeMoveSpeed;
    }

    /// <summary>
    /// Rebuilds column col of _data and _cubeData from the coordinates the cubes in allCubes
    /// report. If two cubes claim the same row, the later one is left out and retargeted to the
    /// lowest row no cube claims; only the last such duplicate is moved. For example, claims 0, 1,
    /// 1, 3 leave row 2 free, so the second row-1 cube goes there.
    /// </summary>
    void FixColum(int col)
    {

        GameCube itemCube;
        GameObject item = null;
        bool[] rowStatus = new bool[row];

        for (int i = 0; i < row; i++)
        {
            rowStatus[i] = false;
        }


        foreach (GameObject child in allCubes)
        {
            itemCube = child.GetComponent(typeof(GameCube)) as GameCube;

            if (itemCube.GetCOY() == col)
            {
                if (rowStatus[itemCube.GetCOX()] == true)
                {
                    item = child;

                }
                else
                {
                    rowStatus[itemCube.GetCOX()] = true;
                    _data[itemCube.GetCOX(), col] = itemCube.GetCubeType();
                    _cubeData[itemCube.GetCOX(), col] = child;
                }
            }

        }
        if (item != null)
        {
            int i = 0;

            for (i = 0; i < row; i++)
            {
                if (rowStatus[i] == false)
                {
                    break;
                }
            }

            itemCube = item.GetComponent(typeof(GameCube)) as GameCube;
            itemCube.SetGameCoordinate(i, col);
            itemCube.StartMove(1.0f);
        }
    }

    /// <summary>
    /// True when the stage marks a chain at the cell and a cube is registered there. FallOneLevel
    /// uses it so that an empty chain cell does not count as a top blocker.
    /// </summary>
    bool CubeChain(int xCo, int yCo)
    {
        if (StageManager.GetInstance().BackgroundBlockChain(xCo, yCo) && _cubeData[xCo, yCo] != null)
        {
            
            return true;
        }
        else
        {
            
            return false;
        }
    }

    bool CubeDChain(int xCo, int yCo)
    {
        if (StageManager.GetInstance().BackgroundBlockDChain(xCo, yCo) && _cubeData[xCo, yCo] != null)
        {
            return true;
        }
        return false;
    }

    bool CubeTChain(int xCo, int yCo)
    {
        if (StageManager.GetInstance().BackgroundBlockTChain(xCo, yCo) && _cubeData[xCo, yCo] != null)
        {
            return true;
        }
        return false;
    }

        //called by GameCube  fixed cube
    public void CubeAtPosition(int xCo, int yCo,int type, GameObject cube)
    {



        // Landing handler. A cell marked as switching accepts only the cubes of the current swap;
        // any other cube landing there is sent one level lower and is not registered.
        if (_data[xCo, yCo] == GAME_CUBE_SWITCHING)  
        {
            GameCube tmpCube = cube.GetComponent(typeof(GameCube)) as GameCube;
            if (tmpCube.GetCOX() == _switchingCube1X && tmpCube.GetCOY() == _switchingCube1Y || tmpCube.GetCOX() == _switchingCube2X && tmpCube.GetCOY() == _switchingCube2Y)
            {
                
            }
            else
            {
                tmpCube.FallOneLevel();
                UnityEngine.Debug.Log("KKKKKKKKKKKKKKKKKKKKKKKKKKKK at position fall one level");
                return;
            }
        }
        else
        {
            GameCube tmpCube = cube.GetComponent(typeof(GameCube)) as GameCube;
            // A swap cube landing on a normal cell triggers FixColum, which re-registers its
            // column from the cubes' own coordinates.
            if ( tmpCube.GetCOX() == _switchingCube1X && tmpCube.GetCOY() == _switchingCube1Y || tmpCube.GetCOX() == _switchingCube2X && tmpCube.GetCOY() == _switchingCube2Y)
            {
                FixColum(yCo);
            }
        }

        // Registers the type and object at the landing cell.
        _data[xCo, yCo] = type;
        _cubeData[xCo, yCo] = cube;

        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;

        // The cell the cube came from is cleared only when the object registered there reports a
        // previous cell different from that cell.
        int prevX = gameCube.GetPrevX();
        int prevY = gameCube.GetPrevY();

        if (prevX >= 0 && prevY >= 0)
        {
            if (_cubeData[prevX, prevY] != null)
            {

                gameCube = _cubeData[prevX, prevY].GetComponent(typeof(GameCube)) as GameCube;
       
                if (prevX != gameCube.GetPrevX() || prevY != gameCube.GetPrevY())
                    _cubeData[prevX, prevY] = null;
            }
        }

        bool disap = CheckDisappear(xCo, yCo);

        if (disap == false)
        {
            // The cube last dragged into an empty cell keeps dropping when the open cell below is
            // empty, and N counts the empty open cells downward. For example, landing at (5, 2)
            // with (4, 2) and (3, 2) empty and (2, 2) filled gives N = 2, so it falls to (3, 2).
            if (xCo == _moveCubeX && yCo == _moveCubeY)
            {

                if (xCo > 0 && StageManager.GetInstance().BackgroundBlockWall(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockChain(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockDChain(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockTChain(xCo - 1, yCo) == false
                           && _data[xCo - 1, yCo] == GAME_CUBE_NONE)
                {
                    int N = 0;
                    for (int X = xCo - 1; X >= 0; X--)
                    {
                        if (_data[X, yCo] == GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(X, yCo) == false
                            && StageManager.GetInstance().BackgroundBlockChain(X, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == false)
                        {
                            N++;
                        }
                        else
                            break;
                    }

                    GameCube fallingCube = (cube.GetComponent(typeof(GameCube)) as GameCube);
                    fallingCube.FallNLevel(N);

                    // The landing cell is emptied again, so it does not keep a type for a cube
                    // that is leaving it.
                    _data[xCo, yCo] = GAME_CUBE_NONE;

                    UnityEngine.Debug.Log("CubeAtPosition fall N level  1");
                    _moveCubeY = _moveCubeY = -1;
                    return;
                }
                        
            }
        }


        // Counts landings of the two swapped cubes. Once both are in, the swap either ends or, if
        // it has not passed, is reversed by ReSwitch.
        if (_switching == true && (xCo == _switchingCube1X && yCo == _switchingCube1Y || xCo == _switchingCube2X && yCo == _switchingCube2Y))
        {
        
            if (disap == true)
                _switchingPass = true;

            _switchingCount++;
            if (_switchingCount >= 2)
            {
                if (_switchingPass == true)
                {
                    _switching = false;
                }
                else
                {
                    ReSwitch();
                }
            }

        }

        // A landed cube leaves the in-flight list, which lowers the spawn height of later spawns.
        RemoveFalling(cube);

        {


            // After every landing the board is checked for any group of three. If none exists and
            // nothing is filling, moving or swapping, the whole board is rebuilt.
            if (CheckIfCanEliminateBlocks() == false)
            {
                UnityEngine.Debug.Log("There is no swich you can do. Should restart this game!!!");
      
                GameReinit();
            }
        }

    }

    /// <summary>
    /// Tests whether a cube of the given type placed at (xCo, yCo) would complete a straight line
    /// of three. It counts matching cubes outward along each axis, with the cell itself counted as
    /// 1. For example, the type at (x-1, y) and (x+1, y) makes 3 vertically, so the result is true.
    /// </summary>
    bool CheckIfCanSwitchSingle(int xCo, int yCo, int type)
    {

        int sameCubeNum;
        bool canSwitch = false;
        if (xCo < 0 || xCo >= row)
        {
            return canSwitch;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return canSwitch;
        }

        sameCubeNum = 1;
        //check vertical
        for (int i = xCo - 1; i >= 0; i--)
        {
            if (IsCubeOfType(i, yCo, type) == true)
            {
                sameCubeNum++;
            }
            else
                break;
        }
        for (int i = xCo + 1; i < row; i++)
        {
            if (IsCubeOfType(i, yCo, type) == true)
            {
                sameCubeNum++;
            }
            else
                break;
        }
        if (sameCubeNum >= 3)
        {
            canSwitch = true;
        }
        //check horizontal
        sameCubeNum = 1;
        for (int i = yCo - 1; i >= 0; i--)
        {
            if (IsCubeOfType(xCo, i, type) == true)
            {
                sameCubeNum++;
            }
            else
                break;
        }
        for (int i = yCo + 1; i < colum; i++)
        {
            if (IsCubeOfType(xCo, i, type) == true)
            {
                sameCubeNum++;
            }
            else
                break;
        }
        if (sameCubeNum >= 3)
        {
            canSwitch = true;
        }
        return canSwitch;
    }

    /// <summary>
    /// True if any cube in allCubes is moving, being destroyed or falling. It blocks input and
    /// delays the no-move check until the board settles.
    /// </summary>
    bool HaveMovingCubes()
    {
        GameCube cube;
        foreach (GameObject child in allCubes)
        {
            cube = child.GetComponent(typeof(GameCube)) as GameCube;

            if (cube.IsMoving() || cube.IsDestroying() || cube.IsFalling())
                return true;
        }

        return false;
    }

    /// <summary>
    /// Copies the cubes marked by the last CheckBlocksMatch into hintCubes, so it must run before
    /// ClearSelection erases the marks.
    /// </summary>
    void StoreHintEx()
    {
        hintCubes.Clear();

        GameCube cube;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    cube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    if (cube.Focus == true)
                    {
                        hintCubes.Add(_cubeData[i, j]);
                    }
                }
            }
        }
        

    }

    void StoreHint(int x, int y, int direction)
    {
        hintX = x;
        hintY = y;
        hintDirection = direction;
    }

    /// <summary>
    /// Reports whether some group of three or more connected cubes exists. While filling, swapping
    /// or moving it answers true, so the caller does not rebuild a board that is still changing.
    /// The first group found is stored as the hint.
    /// </summary>
    bool CheckIfCanEliminateBlocks()
    {
        GameCube thisCube;
        if (InState(GAME_STATE_INIT))
        {
            return true;
        }

        if (_switching)
        {
            return true;
        }

        if (HaveMovingCubes())
        {
            return true;
        }

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {

                // Wall and chain cells are never used as a starting point.
                if (StageManager.GetInstance().BackgroundBlockChain(i, j) || StageManager.GetInstance().BackgroundBlockDChain(i, j) || StageManager.GetInstance().BackgroundBlockTChain(i, j) || StageManager.GetInstance().BackgroundBlockWall(i, j))
                {
                    continue;
                }
                if (InState(GAME_STATE_INIT) == false && _data[i, j] == GAME_CUBE_NONE)
                {
                    continue;
                }
                if (_cubeData[i, j] == null)
                {
                    continue;
                }


                thisCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;

                if (CheckBlocksMatch(i, j, thisCube.GetCubeType()) >= 3)
                {
                    StoreHintEx();
                    if(StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i,j].transform);
                    }

                    ClearSelection();
                    return true;
                }

                // Marks from an unsuccessful fill are cleared before the next cell is tried;
                // otherwise those cubes would be skipped as already visited.
                ClearSelection();

            }
        }

        return false;
    }

    /// <summary>
    /// With a 1 in 4 chance (Range(1, 5) gives 1 to 4), announces how many stones are left when 1
    /// to 9 remain. Once no stones are left, it announces blank blocks left when 1 to 9 remain.
    /// Larger counts say nothing, and the singular clip is used for one.
    /// </summary>
    public void CheckLefts()
    {
        int stoneLeft=StageManager.GetInstance().GetStonesNum();
        int blankLeft = StageManager.GetInstance().GetBlankNum();

        int randomValue = UnityEngine.Random.Range(1, 5);
        if (randomValue != 1)
            return;

        if (stoneLeft < 10 && stoneLeft>0)
        {
            switch (stoneLeft)
            {
                case 1:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_ONE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONE_LEFT, 100, 3, 25000);
                    break;
                case 2:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_TWO, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 3:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_THREE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 4:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FOUR, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 5:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FIVE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 6:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SIX, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 7:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SEVEN, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 8:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_EIGHT, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;
                case 9:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_NINE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_STONES_LEFT, 100, 3, 25000);
                    break;

            }
        }
        else if( stoneLeft == 0 && blankLeft < 10 && blankLeft > 0)
        {
            switch (blankLeft)
            {
                case 1:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_ONE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCK_LEFT, 100, 3, 25000);
                    break;
                case 2:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_TWO, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 3:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_THREE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 4:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FOUR, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 5:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_FIVE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 6:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SIX, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 7:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_SEVEN, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 8:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_EIGHT, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
                case 9:
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_NINE, 100, 2);
                    MusicManager.GetInstance().PlayHumenVoice(MusicManager.HUMAN_VOICE_BLOCKS_LEFT, 100, 3, 25000);
                    break;
            }
        }
    }

    /// <summary>
    /// Looks for a single move that would make a line of three. For each open cell it temporarily
    /// writes a neighbour's type into _data[i, j] and asks CheckIfCanSwitchSingle whether the
    /// original type would line up at the neighbour's cell. Moving into an empty non-wall neighbour
    /// also counts. The cell's own type is restored before each further test and before returning,
    /// and the first move found goes to StoreHint.
    /// </summary>
    bool CheckIfCanSwitch()
    {
        int type;

        if (_switching)
        {
            return true;
        }

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (HaveMovingCubes())
                {

                    return true;
                }
                if (StageManager.GetInstance().BackgroundBlockChain(i, j) || StageManager.GetInstance().BackgroundBlockDChain(i, j) || StageManager.GetInstance().BackgroundBlockTChain(i, j) || StageManager.GetInstance().BackgroundBlockWall(i, j))
                {
                    continue;
                }
                if (InState(GAME_STATE_INIT) == false && _data[i, j] == GAME_CUBE_NONE)
                {
                    continue;
                }

                type = _data[i, j];

                // Example: column j holding A, A, B, A at rows i-3 to i. With B written into (i,
                // j), A placed at (i-1, j) meets the A cubes at i-2 and i-3, giving 3, so the hint
                // is DOWN.
                if (i >= 1)
                {
                    _data[i, j] = _data[i - 1, j];
                }

                if (!StageManager.GetInstance().BackgroundBlockChain(i-1, j) && !StageManager.GetInstance().BackgroundBlockDChain(i-1, j) && !StageManager.GetInstance().BackgroundBlockTChain(i-1, j) && !StageManager.GetInstance().BackgroundBlockWall(i - 1, j) && CheckIfCanSwitchSingle(i - 1, j, type))
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 1  i=" + i + ",j=" + j+ " - 1");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_DOWN);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                else if ( i >= 1 && _data[i-1, j]==GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(i-1,j)==false)
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 2  i=" + i + ",j=" + j+ " - 1");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_DOWN);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                _data[i, j] = type;
                if (i < (row - 1))
                {
                    _data[i, j] = _data[i + 1, j];
                }

                if (!StageManager.GetInstance().BackgroundBlockChain(i + 1, j) && !StageManager.GetInstance().BackgroundBlockDChain(i + 1, j) && !StageManager.GetInstance().BackgroundBlockTChain(i + 1, j) && !StageManager.GetInstance().BackgroundBlockWall(i + 1, j) && CheckIfCanSwitchSingle(i + 1, j, type))
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 3  i=" + i + ",j=" + j+ " - 2");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_UP);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                _data[i, j] = type;
                if (j >= 1)
                {
                    _data[i, j] = _data[i, j - 1];
                }
                if (!StageManager.GetInstance().BackgroundBlockChain(i, j - 1) && !StageManager.GetInstance().BackgroundBlockDChain(i, j - 1) && !StageManager.GetInstance().BackgroundBlockTChain(i, j - 1) && !StageManager.GetInstance().BackgroundBlockWall(i, j - 1) && CheckIfCanSwitchSingle(i, j - 1, type))
                {
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_LEFT);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;

                }
                else if (j >= 1 && _data[i, j - 1]==GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(i,j-1)==false)
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 6  i=" + i + ",j=" + j+ " - 3");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_LEFT);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                _data[i, j] = type;
                if (j < (colum - 1))
                {
                    _data[i, j] = _data[i, j + 1];
                }
                if (!StageManager.GetInstance().BackgroundBlockChain(i, j + 1) && !StageManager.GetInstance().BackgroundBlockDChain(i, j + 1) && !StageManager.GetInstance().BackgroundBlockTChain(i, j + 1) && !StageManager.GetInstance().BackgroundBlockWall(i, j + 1) && CheckIfCanSwitchSingle(i, j + 1, type))
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 7  i=" + i + ",j=" + j+ " - 4");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_RIGHT);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                else if (j < (colum - 1) && _data[i, j + 1]==GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(i,j+1)==false)
                {
                    UnityEngine.Debug.Log("CheckIfCanSwitch 8  i=" + i + ",j=" + j+ " - 4");
                    _data[i, j] = type;
                    StoreHint(i, j, HINT_DRECTION_RIGHT);

                    if (StageManager.GetInstance().CurrentStage == StageManager.STAGE_1)
                    {
                        TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_1, _cubeData[i, j].transform);
                    }

                    return true;
                }
                _data[i, j] = type;
            }
        }
        return false;
    }

    /// <summary>
    /// Logs the type and object of every cell in column c.
    /// </summary>
    void DebugColum(int c)
    {
        for (int i = 0; i < row; i++)
        {
            UnityEngine.Debug.Log("_data[" + i + "," + c + "]=" + _data[i, c]);
            UnityEngine.Debug.Log("_cubeData[" + i + "," + c + "]=" + _cubeData[i, c]);
        }
    }

    /// <summary>
    /// While other cubes are still moving, a cube reported here with an open empty cell below drops
    /// straight to the lowest empty cell. FallNLevel then moves the rest of the column down by the
    /// same N. When nothing is moving, the report is handled as a normal landing.
    /// </summary>
    public void NotifyCubeNChained(int xCo, int yCo, int type, GameObject cube)
    {
        if (HaveMovingCubes())
        {

            if ( xCo > 0 && StageManager.GetInstance().BackgroundBlockWall(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockChain(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockDChain(xCo - 1, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockTChain(xCo - 1, yCo) == false
                           && _data[xCo - 1, yCo] == GAME_CUBE_NONE)
            {
                int N = 0;
                for (int X = xCo - 1; X >= 0; X--)
                {
                    if (_data[X, yCo] == GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(X, yCo) == false
                        && StageManager.GetInstance().BackgroundBlockChain(X, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == false
                           && StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == false)
                       
                    {
                        N++;
                    }
                    else
                        break;
                }

                GameCube fallingCube = (cube.GetComponent(typeof(GameCube)) as GameCube);
                fallingCube.FallNLevel(N);
                UnityEngine.Debug.Log("NotifyCubeNChained  fall n level  2   N=" + N + ",[" + xCo + "," + yCo+"]");

                _data[xCo, yCo] = GAME_CUBE_NONE;

                // The cubes above follow by the same N levels, so no gap opens between them and
                // the dropped cube.
                FallNLevel(xCo, yCo, N);

  
            }
        }
        else
        {
            CubeAtPosition(xCo, yCo, type, cube);
        }

    }


    //called by GameCube
    public void NotifyCubeDragged(int xCo, int yCo, int direction, GameObject cube)
    {
        // Drag handler. The target is the pressed cell shifted by one in the drag direction. The
        // drag is ignored while an outcome is pending, cubes are moving, the cell is destroying or
        // chained, or a swap runs.
        int tx = _pressedCubeX;
        int ty = _pressedCubeY;


        UnityEngine.Debug.Log("NotifyCubeDragged ()()()()()()()()()direction = "+direction);

        if (this._pendingGameLose|| this._pendingGameVictory || this._gamePendingV)
        {
            UnityEngine.Debug.Log("NotifyCubeDragged  _pendingGameLose");
            return;
        }

        if (HaveMovingCubes())
        {
            UnityEngine.Debug.Log("NotifyCubeDragged  HaveMovingCubes");
            return;
        }

        if (ISDestroying(xCo, yCo))
        {
            UnityEngine.Debug.Log("cube destroying");
            return;
        }


        if (StageManager.GetInstance().BackgroundBlockChain(xCo, yCo))
        {
            UnityEngine.Debug.Log("NotifyCubeDragged  BackgroundBlockChain");
            return;
        }
        if (StageManager.GetInstance().BackgroundBlockDChain(xCo, yCo))
        {
            UnityEngine.Debug.Log("NotifyCubeDragged  BackgroundBlockDChain");
            return;
        }
        if (StageManager.GetInstance().BackgroundBlockTChain(xCo, yCo))
        {
            UnityEngine.Debug.Log("NotifyCubeDragged  BackgroundBlockTChain");
            return;
        }



        if (_switching == true)
        {
            UnityEngine.Debug.Log("cube switching");
            return;
        }

        switch (direction)
        {
            // LEFT and RIGHT change y; DOWN lowers x and UP raises x, since x grows upward on
            // screen.
            case GameCube.TOUCH_DIRECTION_LEFT:
                ty = _pressedCubeY - 1;
                break;
            case GameCube.TOUCH_DIRECTION_RIGHT:
                ty = _pressedCubeY + 1;
                break;
            case GameCube.TOUCH_DIRECTION_DOWN:
                tx = _pressedCubeX - 1;
                break;
            case GameCube.TOUCH_DIRECTION_UP:
                tx = _pressedCubeX + 1;
                break;
        }
        UnityEngine.Debug.Log("tx=" + tx);
        UnityEngine.Debug.Log("ty=" + ty);

        if (tx < 0 || tx >= row)
        {
            UnityEngine.Debug.Log("tx<0 || tx>=row");
            return;
        }
        if (ty < 0 || ty >= colum)
        {
            UnityEngine.Debug.Log("ty<0 || ty>=colum");
            return;
        }
        // A drag only moves a cube into an empty, non-wall cell; dragging onto another cube
        // changes nothing here.
        if (_data[tx, ty] == GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(tx, ty) == false)
        {
            UnityEngine.Debug.Log("NotifycubeDragged   move to a blank ");
            GameCube itemCube = cube.GetComponent(typeof(GameCube)) as GameCube;

            itemCube.SetGameCoordinate(tx, ty);
            itemCube.StartMove(1.0f);
            _data[xCo, yCo] = GAME_CUBE_NONE;
            _cubeData[xCo, yCo] = null;

            // Except when the cube is dragged upward into the cell above, the column above the
            // vacated cell drops one level to fill it.
            if (direction != GameCube.TOUCH_DIRECTION_UP)
            {
                if (_data[xCo, yCo] == GAME_CUBE_DESTROYING)
                    _data[xCo, yCo] = GAME_CUBE_NONE;

                FallOneLevel(xCo, yCo);
                
            }

            // Remembered so CubeAtPosition can drop this cube further if it lands above a gap.
            _moveCubeFlag = true;

            _moveCubeX = tx;
            _moveCubeY = ty;
        }
        else
        {
            UnityEngine.Debug.Log("NotifyCubeDragged target =" + _data[tx, ty]);
        }

    }

    //called by background block
    public void NotifyWallDestroyed(int xCo, int yCo, int lastX, int lastY)
    {
        // Frees a destroyed wall cell and turns the stage cell at (lastX, lastY) blank, repainting
        // its tile. If open empty cells lie below, the column above drops across them plus the
        // freed cell. For example, a wall at (4, 1) with (3, 1) and (2, 1) empty gives N = 2 and a
        // drop of 3, so a cube at (5, 1) moves to (2, 1). Otherwise the column drops one level.
        _data[xCo, yCo] = GAME_CUBE_NONE;
        StageManager.GetInstance().SetBackgroundBlank(lastX, lastY);


        if (_backgroundBlock[lastX, lastY] != null)
        {
            UISprite spriteWallToDestroy = _backgroundBlock[lastX, lastY].GetComponent(typeof(UISprite)) as UISprite;
            spriteWallToDestroy.spriteName = "cubeBackground";
            spriteWallToDestroy.alpha = 1f;
            spriteWallToDestroy.MarkAsChanged();
        }
        else
        {
            
        }

        if (xCo > 0 && StageManager.GetInstance().BackgroundBlockWall(xCo - 1, yCo) == false
                     && StageManager.GetInstance().BackgroundBlockChain(xCo - 1, yCo) == false
                     && StageManager.GetInstance().BackgroundBlockDChain(xCo - 1, yCo) == false
                     && StageManager.GetInstance().BackgroundBlockTChain(xCo - 1, yCo) == false
                     && _data[xCo - 1, yCo] == GAME_CUBE_NONE)
        {
            int N = 0;
            for (int X = xCo - 1; X >= 0; X--)
            {
                if (_data[X, yCo] == GAME_CUBE_NONE && StageManager.GetInstance().BackgroundBlockWall(X, yCo) == false
                    && StageManager.GetInstance().BackgroundBlockChain(X, yCo) == false
                        && StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == false
                        && StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == false)
                {
                    N++;
                }
                else
                    break;
            }

            UnityEngine.Debug.Log("NotifyCubeNChained  fall n level  2   N=" + N + ",[" + xCo + "," + yCo+"]");


            _data[xCo, yCo] = GAME_CUBE_NONE;

            FallNLevel(xCo, yCo, N + 1);

        }
        else
        {
            FallOneLevel(xCo, yCo);
        }

    }

    //called by GameCube
    public void NotifyCubeDestroyed(int xCo, int yCo, GameObject cube, int lastX, int lastY, bool checkWall = true)
    {
        // Called when a cube is gone. Its cell empties, and the stage cell under it becomes gold,
        // or gold-H if it was BLANK_W, with the tile repainted. The cube leaves allCubes and the
        // column above drops one level. If checkWall is set, each of the four neighbouring walls
        // then takes one hit through CheckDestroyTypeWall.
        _data[xCo, yCo] = GAME_CUBE_NONE;

        if (StageManager.GetInstance().BackgroundBlockBLANK_W(lastX, lastY))  // WALL -> Blank
        {
            StageManager.GetInstance().SetBackgroundGoldH(lastX, lastY);

            if (_backgroundBlock[lastX, lastY] != null)
            {
                UISprite spriteGold = _backgroundBlock[lastX, lastY].GetComponent(typeof(UISprite)) as UISprite;

                 if (SJQMode == true)
                        spriteGold.spriteName = "cubeBackground2";
                    else
                        spriteGold.spriteName = "cubeBackground";

                spriteGold.alpha = 1f;
                spriteGold.MarkAsChanged();
            }
            else
            {
            }
        }
        else
        {
            StageManager.GetInstance().SetBackgroundGold(lastX, lastY);
            TrainingManager.GetInstance().ShowStep(TrainingManager.STEP_2, _backgroundBlock[lastX, lastY].transform);
            if (_backgroundBlock[lastX, lastY] != null)
            {
                UISprite spriteGold = _backgroundBlock[lastX, lastY].GetComponent(typeof(UISprite)) as UISprite;

                if (SJQMode == true)
                    spriteGold.spriteName = "cubeBackground1";
                else
                    spriteGold.spriteName = "cubeBackground";

                spriteGold.alpha = 1f;
                spriteGold.MarkAsChanged();
            }
            else
            {
            }
        }

        // The cube is removed before FallOneLevel iterates allCubes, so it is not moved along with
        // the column.
        allCubes.Remove(cube);

        FallOneLevel(xCo, yCo);

        if(checkWall == true)
        {
            //check destroy
            CheckDestroyTypeWall(lastX - 1, lastY);
            CheckDestroyTypeWall(lastX + 1, lastY);
            CheckDestroyTypeWall(lastX, lastY - 1);
            CheckDestroyTypeWall(lastX, lastY + 1);
        }
    }

   
    public void DestroyBackgroundChui(int xCo, int yCo)
    {
 
    }
    /// <summary>
    /// Applies one hit at a cell. A blank cell becomes gold and always gets the cubeBackground1
    /// sprite, Wall2 becomes Wall1, and Wall1 becomes blank and lets the column above fall through
    /// NotifyWallDestroyed. Other cells and out-of-range coordinates are left as they are.
    /// </summary>
    public void DestroyWallByChui(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }

        if (StageManager.GetInstance().BackgroundBlockBlank(xCo, yCo))
        {
            StageManager.GetInstance().SetBackgroundGold(xCo, yCo);

            UISprite gold = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            gold.spriteName = "cubeBackground1";
            gold.alpha = 1f;
            gold.MarkAsChanged();

            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_SAND, 100, 3);
        }
        else if (StageManager.GetInstance().BackgroundBlockWall2(xCo, yCo))
        {

            StageManager.GetInstance().SetBackgroundWall1(xCo, yCo);
            UISprite sprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeBackground7";
            sprite.alpha = 1f;
            sprite.MarkAsChanged();

            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);

            GameObject destroyEffect = Instantiate(DestroyWallEffectPrefab) as GameObject;
            destroyEffect.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y,
                                                                                        sprite.transform.position.z - 0.1f);


        }
        else if (StageManager.GetInstance().BackgroundBlockWall1(xCo, yCo))
        {

            StageManager.GetInstance().SetBackgroundBlank(xCo, yCo);
            UISprite sprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeBackground";
            sprite.alpha = 1f;
            sprite.MarkAsChanged();

            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);

            GameObject destroyEffect = Instantiate(DestroyWallEffectPrefab) as GameObject;
            destroyEffect.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y,
                                                                                        sprite.transform.position.z - 0.1f);

            NotifyWallDestroyed(xCo, yCo, xCo, yCo);

        }
    }

    /// <summary>
    /// One hit on a neighbouring wall. Wall2 turns into Wall1, and Wall1 turns blank and frees its
    /// column through NotifyWallDestroyed, so a Wall2 cell needs two adjacent destructions.
    /// Out-of-range and non-wall cells are ignored.
    /// </summary>
    void CheckDestroyTypeWall(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }

        if (StageManager.GetInstance().BackgroundBlockWall2(xCo, yCo))
        {

            StageManager.GetInstance().SetBackgroundWall1(xCo, yCo);
            UISprite sprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeBackground7";
            sprite.alpha = 1f;
            sprite.MarkAsChanged();

            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);

            GameObject destroyEffect = Instantiate(DestroyWallEffectPrefab) as GameObject;
            destroyEffect.transform.position = new Vector3 ( sprite.transform.position.x, sprite.transform.position.y, 
                                                                                        sprite.transform.position.z - 0.1f);


        }
        else if (StageManager.GetInstance().BackgroundBlockWall1(xCo, yCo))
        {

            StageManager.GetInstance().SetBackgroundBlank(xCo, yCo);
            UISprite sprite = _backgroundBlock[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
            sprite.spriteName = "cubeBackground";
            sprite.alpha = 1f;
            sprite.MarkAsChanged();


            MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_ROCK, 100, 2);

            GameObject destroyEffect = Instantiate(DestroyWallEffectPrefab) as GameObject;
            destroyEffect.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y,
                                                                                        sprite.transform.position.z - 0.1f);

            NotifyWallDestroyed(xCo, yCo, xCo, yCo);

        }
    }

    /// <summary>
    /// Clears a cell's object slot when its settled cube reports other coordinates; falling cubes
    /// are left alone.
    /// </summary>
    void UpdateCubeObject(int xCo, int yCo)
    {
        if (_cubeData[xCo, yCo] != null)
        {
            GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
            if (cube.IsFalling())
                return;
            if (xCo != cube.GetCOX() || yCo != cube.GetCOY())
            {
                _cubeData[xCo, yCo] = null;
            }
        }
    }

    /// <summary>
    /// Clears the object slot of the cell a cube is leaving as it starts to fall; the type in _data
    /// is not changed here.
    /// </summary>
    public void NotifyFalling(int xCo, int yCo, GameObject cube)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        _cubeData[xCo, yCo] = null;
    }
    /// <summary>
    /// Marks the cell as destroying, with no bounds check. Until NotifyCubeDestroyed resets it,
    /// ISDestroying reports the cell, matching skips it, and drop counting treats it as not empty.
    /// </summary>
    public void NotifyDestroying(int xCo, int yCo, GameObject cube)
    {
        _data[xCo, yCo] = GAME_CUBE_DESTROYING;
    }
    

    /// <summary>
    /// Queues a column for spawning; the parameter hides the colum field inside this method.
    /// </summary>
    void birthOneCube(int colum)
    {
        birthQueue.Enqueue( colum);
    }

    /// <summary>
    /// Spawns one cube above the column given by the parameter and sends it to the highest open
    /// cell. N counts wall or chain cells at the top of that column, so with row 8 and one wall at
    /// the top the target is x = 6.
    /// </summary>
    void birthOneCubeDo(int colum)
    {
        GameObject cubeobj;
        GameCube cube;
        int type;

        int N = 0;
        for (int i = (row - 1); i >= 0; i--)
        {
            if (StageManager.GetInstance().BackgroundBlockWall(i, colum) == true
                || StageManager.GetInstance().BackgroundBlockChain(i, colum) == true
                || StageManager.GetInstance().BackgroundBlockDChain(i, colum) == true
                || StageManager.GetInstance().BackgroundBlockTChain(i, colum) == true)
            {
                N++;
            }
            else
                break;
        }

        if (allCubes.Count < (row * colum+StageManager.GetInstance().WallBlockNum))
        {
            type = GenerateRandomType();

            cubeobj = Instantiate(cubePrefab) as GameObject;
            cubeobj.transform.parent = _gamePanel.transform;
            cubeobj.transform.localScale = new Vector3(1, 1, 1);
            // Each spawn starts one tile higher for every cube already in flight, so cubes spawned
            // together are stacked.
            cubeobj.transform.localPosition = new Vector3((colum + 1) * tileWidth - tileWidth / 2.0f, BIRTH_PLACE_OFFSET + fallingCubes.Count*tileWidth, 0);

            cube = cubeobj.GetComponent(typeof(GameCube)) as GameCube;

            UnityEngine.Debug.Log("Birth one cube fall N levels N="+N);


            cube.SetGameCoordinate(row - 1 - N, colum);
            cube.StartMove(1.0f);
            cube.SetCubeType(type);

            AddFalling(cubeobj);
            allCubes.Add(cubeobj);
        }


    }

    /// <summary>
    /// Restarts the shake counter, so a new shake runs its full length even if one is already in
    /// progress.
    /// </summary>
    public void GamePanelShake()
    {
        gamePanelShake = true;
        shakeIndex = 0;
    }
    
    void AddFalling(GameObject obj)
    {
        fallingCubes.Add(obj);
    }

    void RemoveFalling(GameObject obj)
    {
        if (fallingCubes.Contains(obj) == true)
            fallingCubes.Remove(obj);
    }

    /// <summary>
    /// Drops every cube above (xCo, yCo) in column yCo by N levels. The scan finds the first wall
    /// or chain cell above and whether any open cell lies beyond it. With such a wall, only cubes
    /// up to it on non-chain cells move. If no open cell lies beyond a wall, or there is no wall, N
    /// new cubes are spawned to refill the top.
    /// </summary>
    public void FallNLevel(int xCo, int yCo, int N)
    {

        bool foundWall = false;
        bool foundFreeBlank = false;
        int foundWallX = 0;

        GameCube itemCube;


        for (int X = xCo; X < row; X++)
        {
            if (foundWall)
            {
                if (StageManager.GetInstance().BackgroundBlockWall(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockChain(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == true)
                {
                    continue;
                }
                else
                {
                    foundFreeBlank = true;
                }
            }
            else
            {
                if (StageManager.GetInstance().BackgroundBlockWall(X, yCo) == true
                    || StageManager.GetInstance().BackgroundBlockChain(X, yCo) == true
                       || StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == true
                       || StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == true)
                {
                    foundWall = true;
                    foundWallX = X;
                }
            }
        }


        foreach (GameObject child in allCubes)
        {
            itemCube = child.GetComponent(typeof(GameCube)) as GameCube;

            if (itemCube.GetCOY() == yCo && itemCube.GetCOX() > xCo)
            {

                if (foundWall)
                {
                    if (itemCube.GetCOX() <= foundWallX && StageManager.GetInstance().BackgroundBlockChain(itemCube.GetCOX(), itemCube.GetCOY()) == false
                        && StageManager.GetInstance().BackgroundBlockDChain(itemCube.GetCOX(), itemCube.GetCOY()) == false
                        && StageManager.GetInstance().BackgroundBlockTChain(itemCube.GetCOX(), itemCube.GetCOY()) == false)
                    {
                        _data[itemCube.GetCOX(), itemCube.GetCOY()] = GAME_CUBE_NONE;
                        itemCube.FallNLevel(N);
                        UnityEngine.Debug.Log("FallNLevel  [x=" + xCo + ",y=" + yCo + "]    DO");
                    }
                }
                else
                {
                    _data[itemCube.GetCOX(), itemCube.GetCOY()] = GAME_CUBE_NONE;
                    itemCube.FallNLevel(N);
                    UnityEngine.Debug.Log("FallNLevel  [x=" + xCo + ",y=" + yCo + "]    DO");
                }

            }
        }

        if (foundFreeBlank == false)
        {
            GameObject cubeobj;
            GameCube cube;
            int type;


            int S = 0;

            for (int i = (row - 1); i >= 0; i--)
            {
                if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) == true
                    || StageManager.GetInstance().BackgroundBlockChain(i, yCo) == true
                    || StageManager.GetInstance().BackgroundBlockDChain(i, yCo) == true
                    || StageManager.GetInstance().BackgroundBlockTChain(i, yCo) == true)
                {
                    S++;
                }
                else
                    break;
            }

            for (int i = 0; i < N; i++)
            {
                if (allCubes.Count < (row * colum+StageManager.GetInstance().WallBlockNum))
                {
                    type = GenerateRandomType();

                    cubeobj = Instantiate(cubePrefab) as GameObject;
                    cubeobj.transform.parent = _gamePanel.transform;
                    cubeobj.transform.localScale = new Vector3(1, 1, 1);
                    cubeobj.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2.0f, BIRTH_PLACE_OFFSET + fallingCubes.Count*tileWidth, 0);

                    cube = cubeobj.GetComponent(typeof(GameCube)) as GameCube;
                    // Targets fill the top N open cells, lowest first. With row 8, no top blockers
                    // (S = 0) and N = 3, the spawns for i = 0, 1, 2 go to x = 5, 6, 7.
                    cube.SetGameCoordinate(row-1-S-(N-1-i), yCo );
                    cube.StartMove(1.0f);
                    cube.SetCubeType(type);

                    UnityEngine.Debug.Log("NotifyCubeNChained  fall n Level birth a cube,[" + (row - 1 - S - (N - 1 - i)) + "," + yCo+"]");
 

                    AddFalling(cubeobj);
                    allCubes.Add(cubeobj);
                }

            }
        }
    }

    /// <summary>
    /// Drops every cube above (xCo, yCo) in column yCo by one level and spawns one cube at the top.
    /// The scan rules match FallNLevel, except that for the spawn target a chain cell counts as a
    /// top blocker only when a cube is registered there.
    /// </summary>
    public void FallOneLevel(int xCo, int yCo)
    {
        bool foundWall = false;
        bool foundFreeBlank = false;
        int foundWallX = 0;

        GameCube itemCube;


        for (int X = xCo; X < row; X++)
        {
            if (foundWall)
            {
                if (StageManager.GetInstance().BackgroundBlockWall(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockChain(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == true
                 || StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == true)
                {
                    continue;
                }
                else
                {
                    foundFreeBlank = true;
                }
            }
            else
            {
                if (StageManager.GetInstance().BackgroundBlockWall(X, yCo) == true
                    || StageManager.GetInstance().BackgroundBlockChain(X, yCo) == true
                       || StageManager.GetInstance().BackgroundBlockDChain(X, yCo) == true
                       || StageManager.GetInstance().BackgroundBlockTChain(X, yCo) == true)
                {
                    foundWall = true;
                    foundWallX = X;
                }
                else if ((_data[X, yCo] >= GAME_CUBE_TYPE1) && (_data[X, yCo] <= _cubeTypeCount) && (_cubeData[X, yCo] != null))
                {
                }
            }
        }
        //find all cubes in same COY and all COX > X minus N level
        foreach (GameObject child in allCubes)
        {
            itemCube = child.GetComponent(typeof(GameCube)) as GameCube;

            if (itemCube.GetCOY() == yCo && itemCube.GetCOX() > xCo)
            {

                if (foundWall)
                {
                    if (itemCube.GetCOX() <= foundWallX && StageManager.GetInstance().BackgroundBlockChain(itemCube.GetCOX(), itemCube.GetCOY()) == false
                        && StageManager.GetInstance().BackgroundBlockDChain(itemCube.GetCOX(), itemCube.GetCOY()) == false
                        && StageManager.GetInstance().BackgroundBlockTChain(itemCube.GetCOX(), itemCube.GetCOY()) == false)
                    {
                        _data[itemCube.GetCOX(), itemCube.GetCOY()] = GAME_CUBE_NONE;
                        itemCube.FallOneLevel();
                    }
                }
                else
                {
                    _data[itemCube.GetCOX(), itemCube.GetCOY()] = GAME_CUBE_NONE;
                    itemCube.FallOneLevel();
                }

            }
        }

        if (foundFreeBlank == false)
        {
            GameObject cubeobj;
            GameCube cube;
            int type;


            int N = 0;
            for (int i = (row - 1); i >= 0; i--)
            {
                if (StageManager.GetInstance().BackgroundBlockWall(i, yCo) == true
                    || CubeChain(i, yCo)
                    || CubeDChain(i, yCo)
                    || CubeTChain(i, yCo))
                {
                    N++;
                }
                else
                    break;
            }

            if (allCubes.Count < (row * colum+StageManager.GetInstance().WallBlockNum))
            {
                type = GenerateRandomType();

                cubeobj = Instantiate(cubePrefab) as GameObject;
                cubeobj.transform.parent = _gamePanel.transform;
                cubeobj.transform.localScale = new Vector3(1, 1, 1);
                cubeobj.transform.localPosition = new Vector3((yCo + 1) * tileWidth - tileWidth / 2.0f, BIRTH_PLACE_OFFSET + fallingCubes.Count*tileWidth, 0);

                cube = cubeobj.GetComponent(typeof(GameCube)) as GameCube;
                // With row 8 and two blocking cells at the top of the column, N = 2 and the new
                // cube targets x = 5.
                cube.SetGameCoordinate(row - 1 - N, yCo);
                cube.StartMove(1.0f);
                cube.SetCubeType(type);

                AddFalling(cubeobj);
                allCubes.Add(cubeobj);
            }
        }

    }

    public void Hint()
    {
        ShowHintEx();
    }

    /// <summary>
    /// Asks each cube stored by the last successful CheckIfCanEliminateBlocks to show its hint; an
    /// empty list does nothing.
    /// </summary>
    public void ShowHintEx()
    {
        GameCube cube;
        foreach (GameObject child in hintCubes)
        {
            cube = child.GetComponent(typeof(GameCube)) as GameCube;
            cube.Hint();
        }
    }

    /// <summary>
    /// True only for an in-range registered cube that is not moving.
    /// </summary>
    public bool ISStatic(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }

        if (_cubeData[xCo, yCo] != null)
        {

            GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;

            if (cube.IsMoving() == false)
                return true;
        }

        return false;
    }

    /// <summary>
    /// A cell counts as destroying if its cube reports it or if _data holds the destroying marker;
    /// either source is enough.
    /// </summary>
    public bool ISDestroying(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }

        if (_cubeData[xCo, yCo] != null)
        {

            GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;

            if (cube.IsDestroying() == true)
                return true;
        }

        if (_data[xCo, yCo] == GAME_CUBE_DESTROYING)
            return true;

        return false;
    }

    /// <summary>
    /// Records the pause time. While paused, Update skips the clock, and GameResume later removes
    /// the paused span from elapsed time.
    /// </summary>
    public void GamePause()
    {
        _gamePause = true;

        backupPauseTime = System.DateTime.Now;
    }

    /// <summary>
    /// Moves _gameStartTime later by the pause length, so a 12 s pause adds 12 s and the paused
    /// time is not counted. It relies on backupPauseTime having been set by GamePause.
    /// </summary>
    public void GameResume()
    {
        DateTime timeNow = System.DateTime.Now;

        _gameStartTime = _gameStartTime.AddMilliseconds(timeNow.Subtract(backupPauseTime).TotalMilliseconds);
        _gamePause = false;
    }

    public bool IsGamePause()
    {
        return _gamePause;
    }

   /// <summary>
   /// Ends the round: stops play and the clock, destroys all cube objects under the game panel at
   /// once, and removes the background. The grids and lists keep their contents until the next
   /// InitCubeData.
   /// </summary>
   public void GameDestroy()
    {
        _gamePause = false;
        _gamePlaying = false;
		//remove all game objects
        int childCount = _gamePanel.transform.childCount;
		for(int i=0;i<childCount;i++)
        {
			GameObject childIm = _gamePanel.transform.GetChild(i).gameObject;
			if(childIm == null)
				continue;
            GameCube cube=childIm.GetComponent(typeof(GameCube)) as GameCube;
            if(cube!=null)
            {
                cube.DestroyMeIm();
            }
        }
   

        if (_cubeBackground != null)
             Destroy(_cubeBackground);

        DestroyGameBackground();
    }

    public void GameDestroyDelay(int frames)
    {

    }

    /// <summary>
    /// Random.Range with ints excludes 18, so the damage is 12 to 17.
    /// </summary>
    public int GetCubeDamage()
    {
        return UnityEngine.Random.Range(12, 18);
    }

    /// <summary>
    /// Store callback. It matches result against fixed codes and grants corns, extra-time flags or
    /// ad removal, shows a message and clears IAPConnection.Purchasing. A code that matches none of
    /// them changes nothing, Purchasing included. result must not be null, since Equals is called
    /// on it, and error is shown only for FAIL.
    /// </summary>
    public void PurchaseCorns(String result, String error = null)
    {
        UnityEngine.Debug.Log("PurchaseCorns   callback result=" + result);

        if(result.Equals("2000C"))
        {
            UserManager.GetInstance().AddCorns(2000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if(result.Equals("5000C"))
        {
            UserManager.GetInstance().AddCorns(5000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if(result.Equals("12000C"))
        {
            UserManager.GetInstance().AddCorns(12000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if(result.Equals("21000C"))
        {
            UserManager.GetInstance().AddCorns(21000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("32000C"))
        {
            UserManager.GetInstance().AddCorns(32000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("45000C"))
        {
            UserManager.GetInstance().AddCorns(45000);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("99999C"))
        {
            UserManager.GetInstance().AddCorns(99999);
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("IADRemove"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            AdBannerManager.GetInstance().DisableAd();
        }
        else if(result.Equals("2MIN"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus2Min = true;
        }
        else if (result.Equals("5MIN"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus5Min = true;
        }
        else if (result.Equals("FULL"))
        {
            // FULL grants Plus5Min, removes ads and adds 99999 corns in one step.
            MessageWindow.GetInstance().ShowWarning("Purchase succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus5Min = true;
            AdBannerManager.GetInstance().DisableAd();
            UserManager.GetInstance().AddCorns(99999);
        }
        else if (result.Equals("FAIL"))
        {
            MessageWindow.GetInstance().ShowWarning("Purchase failed! [" + error + "]");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("RESTORE-F"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore failed!");
            IAPConnection.GetInstance().Purchasing = false;
        }
        else if (result.Equals("RESTORE-I"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            AdBannerManager.GetInstance().DisableAd();
        }
        else if (result.Equals("RESTORE-2M"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus2Min = true;
        }
        else if (result.Equals("RESTORE-5M"))
        {
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus5Min = true;
        }
        else if (result.Equals("RESTORE-FULL"))
        {
            // Restoring FULL sets the flag and removes ads but adds no corns.
            MessageWindow.GetInstance().ShowWarning("Restore succeed. Have fun!!");
            IAPConnection.GetInstance().Purchasing = false;
            UserManager.GetInstance().Plus5Min = true;
            AdBannerManager.GetInstance().DisableAd();
        }



    }

    /// <summary>
    /// Turning ChuiMode off moves the ChuiScript object to local (0, 2000, -2) and resets ChuiX and
    /// ChuiY to -1; turning it on only sets the flag.
    /// </summary>
    public bool ChuiMode
    {
        get
        {
            return chuiMode;
        }
        set
        {
            chuiMode = value;
            if (chuiMode == false )
            {

                ChuiScript.GetInstance().gameObject.transform.localPosition = new Vector3(0f, 2000, -2f);
               chuiX = chuiY = -1;
            }
        }
    }

    /// <summary>
    /// Plain accessors for chuiX and chuiY with no range check.
    /// </summary>
    public int ChuiX { get { return chuiX; }
        set { chuiX = value; }
    }
    public int ChuiY { get { return chuiY; }
        set { chuiY = value; }
    }
}
