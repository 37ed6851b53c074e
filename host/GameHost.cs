/*
 * Builds the scene in code, steps it frame by frame, and turns text commands into touches, clicks,
 * key presses and text dumps of the screen. The constructor resets the engine, has BuildScene
 * create the prefabs, camera, board, views and managers, then runs one frame before any command.
 * Run splits a line and hands it to Touch, Click, Escape, Frames or Show. Each input helper sets
 * touch or key state on the engine, then calls Frame with the events that frame delivers. Show,
 * Board and CellText read state back through the game's instance getters and the objects kept in
 * the properties and button map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: it does what the engine and the game's loaded scene would do. It builds the scene's
/// objects in code (blank placeholders stand for the art and sounds), runs the frame loop and
/// takes the player's commands: touches, clicks, keys and a print of what is on screen.
/// </summary>
public class GameHost
{
  /// <summary>
  /// Cell size in pixels. Touch, BackgroundAt and Cell use it to convert between cells and
  /// positions, and the board gets it as the engine's tile size.
  /// </summary>
  public const float TILE = 60f;
  /// <summary>
  /// A panel parked at x -768 lies far left of OnScreen's limit of -240 when its parents add no
  /// offset, so Show and Click treat it as off screen.
  /// </summary>
  const float SCREEN_EDGE = 768f;
  const float SCREEN_WIDTH = 480f;

  /// <summary>
  /// Show indexes this with UIManager's current view id, so its order must match the views array
  /// BuildScene hands to UIManager; an id outside 0 to 9 throws.
  /// </summary>
  static readonly string[] VIEW_NAMES = { "greeting", "game", "pause", "rank", "howtoplay", "store", "setting", "map", "level-finish", "big-level-finish" };

  readonly TextWriter _out;
  /// <summary>
  /// Click looks names up here. AddButton fills it, a repeated name replaces the earlier object,
  /// and the NextStage panel is entered by hand because it is not built with AddButton.
  /// </summary>
  readonly Dictionary<string, GameObject> _buttons = new Dictionary<string, GameObject>();
  /// <summary>
  /// Together with _frames this paces RealTime: frame n is due n*1000/60 milliseconds after the
  /// host was made.
  /// </summary>
  readonly Stopwatch _clock = Stopwatch.StartNew();
  long _frames;

  public GameEngine Engine { get; private set; }
  public GameObject GamePanel { get; private set; }
  public GameObject BackgroundPanel { get; private set; }
  public GameObject Pointer { get; private set; }
  public GameObject ChuiMarker { get; private set; }
  public UIInput NameInput { get; private set; }

  /// <summary>
  /// When set, frames run at 60 a second of real time; otherwise as fast as they can.
  /// </summary>
  public bool RealTime { get; set; }

  /// <summary>
  /// Engine.Reset comes before BuildScene so the new scene starts from an empty engine. The closing
  /// Frame lets the scene run once before the first command.
  /// </summary>
  public GameHost(TextWriter output)
  {
    _out = output;
    UnityEngine.Engine.Reset();
    BuildScene();
    Frame();
  }

  static GameObject Add(string name, Transform parent, float x = 0, float y = 0, float z = 0)
  {
    GameObject go = new GameObject(name);
    if (parent != null)
      go.transform.parent = parent;
    go.transform.localPosition = new Vector3(x, y, z);
    return go;
  }

  static UILabel AddLabel(string name, Transform parent, float x, float y, string text = "")
  {
    UILabel label = Add(name, parent, x, y).AddComponent<UILabel>();
    label.text = text;
    return label;
  }

  GameObject AddButton(string name, Transform parent, float x, float y)
  {
    GameObject button = Add(name, parent, x, y);
    button.AddComponent<UISprite>();
    _buttons[name] = button;
    return button;
  }

  /// <summary>
  /// The UIButtonMessage is given the target object and the name of the function to call on it;
  /// every such button here targets the GameView object.
  /// </summary>
  void AddMessageButton(string name, Transform parent, float x, float y, GameObject target, string functionName)
  {
    UIButtonMessage message = AddButton(name, parent, x, y).AddComponent<UIButtonMessage>();
    message.target = target;
    message.functionName = functionName;
  }

  static GameObject Panel(string name, Transform parent, float x = 0, float y = 0, float z = 0)
  {
    GameObject panel = Add(name, parent, x, y, z);
    panel.AddComponent<UIPanel>();
    return panel;
  }

  static GameObject Prefab(string name)
  {
    GameObject prefab = new GameObject(name);
    UnityEngine.Engine.MakePrefab(prefab);
    return prefab;
  }

  void BuildScene()
  {
    // Prefabs: blank placeholders for the effects, then the scripted ones.
    GameObject effect = Prefab("Effect");
    GameObject hint = Prefab("Hint");
    hint.AddComponent<UISprite>().spriteName = "hint";
    hint.AddComponent<SniffMovement>()._type = SniffMovement.SniffType.JUMP;

    GameObject cube = Prefab("Cube");
    GameCube gameCube = cube.AddComponent<GameCube>();
    // One blank effect fills every destroy slot, so each colour and rock break clones the same
    // empty object.
    gameCube.DestroyEffectRed = gameCube.DestroyEffectBlue = gameCube.DestroyEffectYellow = effect;
    gameCube.DestroyEffectGreen = gameCube.DestroyEffectOri = gameCube.DestroyEffectPurple = effect;
    gameCube.DestroyingEffectPrefab = gameCube.DestroyRockPrefab = effect;
    gameCube.HintSpritePrefab = hint;
    cube.AddComponent<UIImageButton>();
    Add("Background", cube.transform).AddComponent<UISprite>();
    Add("ForeGround", cube.transform).AddComponent<UISprite>().alpha = 0;

    GameObject cubeBackground = Prefab("CubeBackground");
    cubeBackground.AddComponent<GameCubeBackground>();
    cubeBackground.AddComponent<UISprite>();

    GameObject bullet = Prefab("ScoreBulet");
    bullet.AddComponent<ScoreBulet>();
    bullet.AddComponent<RotateMyself>();
    bullet.AddComponent<UISprite>().spriteName = "coin";

    GameObject floatingText = Prefab("FloatingText");
    floatingText.AddComponent<FloatingText>();
    Add("textLabel", floatingText.transform).AddComponent<UILabel>();

    // The interface root and its camera, which also carries the sound channels.
    GameObject root = Add("UI Root", null);
    MyUIRoot uiRoot = root.AddComponent<MyUIRoot>();
    GameObject cameraObject = Add("Camera", root.transform);
    uiRoot.uiCamera = cameraObject.AddComponent<Camera>();
    Transform screen = cameraObject.transform;

    // The board: cells of TILE from (30, 100), row 0 at the bottom.
    GameObject engineObject = Add("GameEngine", screen, 30, 100);
    Engine = engineObject.AddComponent<GameEngine>();
    // 8 rows by 7 columns: 7 × 60 = 420 pixels wide from x 30 leaves 30 pixels on each side of a
    // 480-wide screen.
    Engine.row = 8;
    Engine.colum = 7;
    Engine.tileWidth = TILE;
    Engine.tileHeight = TILE;
    Engine._cubeMoveSpeed = 100;
    Engine.timeMode = true;
    Engine.cubePrefab = cube;
    Engine.cubeBackgroundPrefab = cubeBackground;
    Engine.cubeBuletFire = bullet;
    Engine.DestroyWallEffectPrefab = effect;
    GameObject anchor = Add("Anchor", engineObject.transform);
    GamePanel = Panel("GamePanel", anchor.transform);
    BackgroundPanel = Panel("BackgroundPanel", anchor.transform);
    // Starting at y 2000 inside GamePanel, the marker is reported by Cell as off the board until
    // something moves it.
    ChuiMarker = Add("Chui-Marker", GamePanel.transform, 0, 2000, -2);
    ChuiMarker.AddComponent<ChuiScript>();
    ChuiMarker.AddComponent<UISprite>().spriteName = "hammer";
    ChuiMarker.AddComponent<SniffMovement>()._type = SniffMovement.SniffType.ROTATE;
    Pointer = Add("Tutorial-Pointer", GamePanel.transform, 0, 0, -3);
    Pointer.AddComponent<TrainingManager>();
    Pointer.AddComponent<UISprite>().spriteName = "finger";
    Pointer.AddComponent<SniffMovement>()._type = SniffMovement.SniffType.SNIFF;
    GameObject background1 = Panel("Background1-Panel", engineObject.transform);
    Engine._background1Panel = background1.GetComponent<UIPanel>();
    GameObject characters = Add("Character-Panel", background1.transform);
    Add("character1", characters.transform).AddComponent<UISprite>();
    Add("character2", characters.transform).AddComponent<UISprite>();

    // Over every view: the tip ticker, the floating texts and the message window.
    AddLabel("Message-Label", screen, 240, 60).gameObject.AddComponent<GameMessage>();
    Add("FloatingTextManager", screen).AddComponent<FloatingTextManager>().floatingTextPrefab = floatingText;
    GameObject window = Add("MessageWindow", screen, 240, 400, -5);
    window.AddComponent<MessageWindow>();
    AddLabel("Title-Label", window.transform, 0, 40);
    AddLabel("Text-Label", window.transform, 0, 0);

    // The views, in the order of UIManager's ids.
    List<GameObject> views = new List<GameObject>();
    // Each view's index in this list is its view id: greeting 0, game 1, the five plain views 2 to
    // 6, map 7, level finish 8, big level finish 9.
    GameObject greeting = Add("Greeting-View", screen);
    AddLabel("HighScore-Label", greeting.transform, 240, 440).gameObject.AddComponent<HighScoreLabel>();
    AddLabel("HighScoreValue-Label", greeting.transform, 240, 400).gameObject.AddComponent<HighScoreValueLabel>();
    views.Add(greeting);
    GameObject gameView = Add("Game-View", screen);
    gameView.AddComponent<GameWindow>();
    views.Add(gameView);
    BuildGameView(gameView.transform);
    foreach (string name in new[] { "Pause-View", "Rank-View", "HowToPlay-View", "Store-View", "Setting-View" })
      views.Add(Add(name, screen));
    GameObject map = Add("Map-View", screen);
    map.AddComponent<MapPanel>();
    AddLabel("Map-Label", map.transform, 240, 400);
    views.Add(map);
    views.Add(Add("LevelFinish-View", screen));
    views.Add(Add("BigLevelFinish-View", screen));

    GameObject managers = Add("Managers", null);
    managers.AddComponent<UserManager>();
    MusicManager music = Add("MusicManager", null).AddComponent<MusicManager>();
    // Every public AudioClip field of MusicManager gets a blank clip named after the field, so a
    // clip can be recognised by that name in Show's sound lines.
    foreach (FieldInfo field in typeof(MusicManager).GetFields())
    {
      if (field.FieldType != typeof(AudioClip))
        continue;
      AudioClip clip = new AudioClip();
      clip.name = field.Name;
      field.SetValue(music, clip);
    }
    // Last, so that every view's scripts have started when it hides all but the greeting view.
    managers.AddComponent<UIManager>().views = views.ToArray();
  }

  /// <summary>
  /// Panels built at x -SCREEN_EDGE start parked off screen; the others start at x 0. GameView is
  /// handed the game-over, next-stage and complete-level panels through its fields.
  /// </summary>
  void BuildGameView(Transform gameView)
  {
    GameObject viewObject = Add("GameView", gameView);
    GameView view = viewObject.AddComponent<GameView>();
    Transform t = viewObject.transform;

    Panel("TimesUp-Panel", t, -SCREEN_EDGE, 0);
    GameObject gameOver = Panel("GameOver-Panel", t, 0, 0, -2);
    view._gameoverPanel = gameOver.GetComponent<UIPanel>();
    AddButton("Back", gameOver.transform, 160, 300).AddComponent<GameOverBackButton>();
    AddButton("Replay", gameOver.transform, 320, 300).AddComponent<GameOverReplayButton>();
    AddLabel("GameOver-Label", gameOver.transform, 240, 420, "Game Over");

    GameObject pause = Panel("Pause-Panel", t, -SCREEN_EDGE, 0);
    AddMessageButton("Resume", pause.transform, 240, 500, viewObject, "GameResume");
    AddMessageButton("Restart", pause.transform, 240, 420, viewObject, "RestartLevel");
    AddMessageButton("NewGame", pause.transform, 240, 340, viewObject, "NewGame");
    AddMessageButton("Menu", pause.transform, 240, 260, viewObject, "BackMainMenuEx");
    AddLabel("Pause-Label", pause.transform, 240, 600, "Paused");

    GameObject newScore = Panel("NewScore-Panel", t, -SCREEN_EDGE, 0);
    AddLabel("NewScore-Label", newScore.transform, 240, 500, "New High Score");
    NameInput = Add("Input", newScore.transform, 240, 420).AddComponent<UIInput>();
    AddButton("OK", newScore.transform, 240, 340).AddComponent<NewHighScoreOKButton>();

    GameObject nextStage = Panel("NextStage-Panel", t, 0, 0, -2);
    nextStage.AddComponent<NextStageClick>();
    _buttons["NextStage"] = nextStage;
    view._nextStagePanel = nextStage.GetComponent<UIPanel>();
    AddLabel("Label", nextStage.transform, 240, 400);

    GameObject completeLevel = Panel("CompleteLevel-Panel", t, 0, 0, -2);
    view._completeLevelPanel = completeLevel.GetComponent<UIPanel>();
    AddMessageButton("CompleteLevel", completeLevel.transform, 240, 300, viewObject, "StageVictoryClose");
    AddLabel("LevelComplete-Label", completeLevel.transform, 240, 460, "Level Complete");
    AddLabel("NextStage-Label", completeLevel.transform, 240, 400).gameObject.AddComponent<GameViewNextStageLabel>();

    // StageCompletePanel deactivates this panel in its Start, so it stays out of Show until shown.
    GameObject stageComplete = Panel("StageComplete-Panel", t, 240, 640);
    stageComplete.AddComponent<StageCompletePanel>();
    AddLabel("StageComplete-Label", stageComplete.transform, 0, 0, "Target reached");

    GameObject clock = Add("GameClock", gameView, 400, 740);
    Add("FilledSprite (ClockMask)", clock.transform).AddComponent<UIFilledSprite>();
    AddLabel("Time-Label", clock.transform, 0, 0);
    clock.AddComponent<GameClock>();

    AddLabel("Score-Label", gameView, 240, 740).gameObject.AddComponent<GameViewScoreLabel>();
    AddLabel("Stage-Label", gameView, 60, 740).gameObject.AddComponent<GameViewStageLabel>();
    AddLabel("Target-Label", gameView, 60, 700).gameObject.AddComponent<GameViewTargetLabel>();
    AddLabel("NextTarget-Label", gameView, 240, 700).gameObject.AddComponent<GameViewNextTargetLabel>();
    AddLabel("Combo-Label", gameView, 400, 700).gameObject.AddComponent<GameViewComboLabel>();
    AddButton("Hint", gameView, 120, 40).AddComponent<HintButton>();
    AddButton("Hammer", gameView, 360, 40).AddComponent<ChuiButton>();
  }

  /// <summary>
  /// Runs one frame; the action is the interface kit's touch and click events of that frame.
  /// </summary>
  public void Frame(Action events = null)
  {
    UnityEngine.Engine.Frame(events);
    _frames++;
    if (RealTime)
    {
      // Milliseconds until this frame is due. Frame 120 is due at 2000 ms, so with 1950 ms elapsed
      // it sleeps 50. A late frame does not sleep, and the frames after it run unpaused until the
      // schedule is met again.
      long due = _frames * 1000 / 60 - _clock.ElapsedMilliseconds;
      if (due > 0)
        Thread.Sleep((int)due);
    }
  }

  public void Frames(int count)
  {
    for (int i = 0; i < count; i++)
      Frame();
  }

  public GameObject CubeAt(int row, int col)
  {
    for (int i = 0; i < GamePanel.transform.childCount; i++)
    {
      GameCube cube = GamePanel.transform.GetChild(i).GetComponent(typeof(GameCube)) as GameCube;
      // Matches by the cube's own grid coordinates, row against COX and column against COY,
      // scanning GamePanel's children in order. The first match wins, and null means no cube.
      if (cube != null && cube.GetCOX() == row && cube.GetCOY() == col)
        return cube.gameObject;
    }
    return null;
  }

  public GameObject BackgroundAt(int row, int col)
  {
    for (int i = 0; i < BackgroundPanel.transform.childCount; i++)
    {
      Transform child = BackgroundPanel.transform.GetChild(i);
      // The cell comes from local position: a background at (120, 180) is row 3, column 2. The
      // cast truncates, so a y of 179 still reads as row 2.
      if (child.GetComponent(typeof(GameCubeBackground)) != null
          && (int)(child.localPosition.y / TILE) == row && (int)(child.localPosition.x / TILE) == col)
        return child.gameObject;
    }
    return null;
  }

  /// <summary>
  /// A touch down on the cell and its lift the next frame, moved by (dx, dy) pixels. It reaches the
  /// cube on the cell, else the cell's background.
  /// </summary>
  public void Touch(int row, int col, float dx = 0, float dy = 0)
  {
    // A cube takes the touch before its cell's background; with neither, nothing happens and no
    // frame runs.
    GameObject target = CubeAt(row, col) ?? BackgroundAt(row, col);
    if (target == null)
      return;
    // The cell centre in pixels: row 2, column 3 gives (210, 150).
    Vector2 start = new Vector2(col * TILE + TILE / 2, row * TILE + TILE / 2);
    // Touch state is set before each Frame, so scripts reading it in that frame see Began at the
    // centre, then Ended at the centre moved by (dx, dy).
    UnityEngine.Engine.SetTouch(start, TouchPhase.Began);
    Frame(() => target.SendMessage("OnPress", true));
    UnityEngine.Engine.SetTouch(new Vector2(start.x + dx, start.y + dy), TouchPhase.Ended);
    Frame(() =>
    {
      // OnPress true and false bracket every gesture. OnClick follows only when the finger did not
      // move, so a swipe never clicks.
      target.SendMessage("OnPress", false);
      if (dx == 0 && dy == 0)
        target.SendMessage("OnClick");
    });
  }

  public void Click(string name)
  {
    // An unregistered name throws KeyNotFoundException, which Program prints. A button that fails
    // OnScreen is reported, and no frame runs.
    GameObject button = _buttons[name];
    if (!OnScreen(button.transform))
    {
      _out.WriteLine(name + " is not on screen");
      return;
    }
    Frame(() => button.SendMessage("OnClick"));
  }

  public void Escape()
  {
    // Down and up each take a full frame, so scripts polling the key see the press and the release
    // in separate frames.
    UnityEngine.Engine.SetKeyDown(KeyCode.Escape);
    Frame();
    UnityEngine.Engine.SetKeyUp(KeyCode.Escape);
    Frame();
  }

  /// <summary>
  /// Runs one command line; false on quit.
  /// </summary>
  public bool Run(string line)
  {
    // Runs of spaces are ignored. A missing argument or a bad number throws, and Program prints
    // the exception and keeps reading.
    string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
      return true;
    switch (words[0])
    {
      case "start":
        UIManager.GetInstance().ShowView(UIManager.UI_VIEW_GAME);
        GameView.GetInstance().GameStartFromStage(int.Parse(words[1]));
        break;
      case "wait":
        Frames(int.Parse(words[1]));
        break;
      case "tap":
        Touch(int.Parse(words[1]), int.Parse(words[2]));
        break;
      case "swipe":
        // The direction word becomes a 50-pixel move: left -50 x, right +50 x, down -50 y, up +50
        // y. Any other word gives no move, so Touch treats it as a tap.
        float dx = words[3] == "left" ? -50 : words[3] == "right" ? 50 : 0;
        float dy = words[3] == "down" ? -50 : words[3] == "up" ? 50 : 0;
        Touch(int.Parse(words[1]), int.Parse(words[2]), dx, dy);
        break;
      case "click":
        Click(words[1]);
        break;
      case "type":
        // Text from index 5 of the trimmed line is kept with its inner spaces, so "type big
        // winner" sets "big winner" and a bare "type" sets an empty name.
        NameInput.text = line.Trim().Length > 4 ? line.Trim().Substring(5) : string.Empty;
        break;
      case "key":
        Escape();
        break;
      case "app":
        // Any second word other than pause sends false; with no second word, reading words[1]
        // throws.
        UnityEngine.Engine.SendToAll("OnApplicationPause", words[1] == "pause");
        break;
      case "show":
        _out.Write(Show());
        break;
      case "quit":
        return false;
      default:
        _out.WriteLine("unknown command: " + words[0]);
        break;
    }
    return true;
  }

  static bool OnScreen(Transform t)
  {
    // On screen means active in the hierarchy, horizontal world scale at least 0.01, and world x
    // strictly between -240 and 720. Parked panels and objects scaled to nothing fail.
    return t.gameObject.activeInHierarchy && t.lossyScale.x >= 0.01f
      && t.position.x > -SCREEN_WIDTH / 2 && t.position.x < SCREEN_WIDTH * 1.5f;
  }

  /// <summary>
  /// What is on screen: the view, the coins, the labels, the panels, the hammer, the tutorial
  /// pointer, the board and the sound channels.
  /// </summary>
  public string Show()
  {
    StringWriter s = new StringWriter();
    s.WriteLine("view: " + VIEW_NAMES[UIManager.GetInstance().CurrentView()]);
    s.WriteLine("coins: " + UserManager.GetInstance().Corns);
    s.WriteLine("labels:");
    foreach (UILabel label in Components<UILabel>())
    {
      // A label is listed only when it is on screen, not faded to alpha 0 and not empty.
      if (OnScreen(label.transform) && label.alpha > 0 && label.text.Length > 0)
        s.WriteLine("  " + label.name + ": " + label.text);
    }
    List<string> panels = new List<string>();
    foreach (UIPanel panel in Components<UIPanel>())
    {
      // Only panels whose direct parent is the GameView object are listed, which leaves out the
      // board and background panels.
      if (OnScreen(panel.transform) && panel.transform.parent.name == "GameView")
        panels.Add(panel.name);
    }
    s.WriteLine("panels: " + string.Join(", ", panels));
    s.WriteLine("hammer: " + (Engine.ChuiMode ? "on" : "off") + ", marker " + Cell(ChuiMarker.transform));
    s.WriteLine("tutorial pointer: " + (Pointer.activeInHierarchy ? Cell(Pointer.transform) : "hidden"));
    s.Write(Board());
    s.WriteLine("sound:");
    // SoundTool's non-public static fields are read by reflection; fields of another type, or
    // still null, are skipped.
    foreach (FieldInfo field in typeof(SoundTool).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
    {
      AudioSource source = field.GetValue(null) as AudioSource;
      if (field.FieldType == typeof(AudioSource) && source != null)
        s.WriteLine("  " + field.Name + ": " + source.clip.name + ", volume " + source.volume.ToString("0.00") + (source.isPlaying ? ", playing" : ", stopped"));
    }
    return s.ToString();
  }

  string Cell(Transform t)
  {
    // Offsets are measured from GamePanel: a point at GamePanel plus (130, 70) is row 1, column 2.
    // Floor keeps points left of or below the board negative rather than 0.
    Vector3 p = t.position - GamePanel.transform.position;
    if (p.y >= 2000)
      return "off the board";
    return "at row " + (int)Math.Floor(p.y / TILE) + " col " + (int)Math.Floor(p.x / TILE);
  }

  static T[] Components<T>() where T : Component
  {
    return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(T)), o => (T)o);
  }

  /// <summary>
  /// Top row first; a cell is its cube (type, xN for N chain layers, * for a hint marker, - for
  /// none) over its background (. blank, w blank_w, G gold, H gold_h, # hole, S1 or S2 stone).
  /// </summary>
  public string Board()
  {
    StageManager stage = StageManager.GetInstance();
    // With no timed game running and no cube in the scene, the board is reported as empty rather
    // than as a grid.
    if (!Engine.GameTimePlaying() && Components<GameCube>().Length == 0)
      return "board: empty\n";
    StringWriter s = new StringWriter();
    s.WriteLine("board (stage " + stage.CurrentStage + "):");
    // Rows print from Engine.row - 1 down to 0, each cell padded to 8 characters.
    for (int row = Engine.row - 1; row >= 0; row--)
    {
      s.Write("  " + row + " ");
      for (int col = 0; col < Engine.colum; col++)
        s.Write(CellText(row, col).PadRight(8));
      s.WriteLine();
    }
    return s.ToString();
  }

  public string CellText(int row, int col)
  {
    StageManager stage = StageManager.GetInstance();
    GameObject cube = CubeAt(row, col);
    string text = cube == null ? "-" : (cube.GetComponent(typeof(GameCube)) as GameCube).GetCubeType().ToString();
    if (stage.BackgroundBlockChain(row, col))
      text += "x1";
    else if (stage.BackgroundBlockDChain(row, col))
      text += "x2";
    else if (stage.BackgroundBlockTChain(row, col))
      text += "x3";
    if (cube != null && cube.transform.FindChild("Hint(Clone)") != null)
      text += "*";
    // Stones are tested before BackgroundBlockWall, which matches stones too, so only a hole
    // reaches the # suffix.
    if (stage.BackgroundBlockWall1(row, col))
      return text + "/S1";
    if (stage.BackgroundBlockWall2(row, col))
      return text + "/S2";
    if (stage.BackgroundBlockWall(row, col))
      return text + "/#";
    if (stage.BackgroundBlockGold(row, col))
      return text + "/G";
    if (stage.BackgroundBlockGold_H(row, col))
      return text + "/H";
    if (stage.BackgroundBlockBLANK_W(row, col))
      return text + "/w";
    // Blank cells end here, and so do chained cells, since no background test above matches a
    // chain code.
    return text + "/.";
  }
}
