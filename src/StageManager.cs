using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage layouts of Resources/stages.txt and the state of each cell of the stage in play. A
/// cell is cleared once it is gold; the stage is won when no cell is left to clear.
/// </summary>
public class StageManager {
	public const int STAGE_1 = 1;

	private const int BLOCK_BLANK = 0;
	private const int BLOCK_BLANK_W = 1;
	private const int BLOCK_GOLD = 2;
	private const int BLOCK_GOLD_H = 3;
	private const int BLOCK_HOLE = 4;
	private const int BLOCK_WALL1 = 5;
	private const int BLOCK_WALL2 = 6;
	private const int BLOCK_CHAIN = 7;
	private const int BLOCK_DCHAIN = 8;
	private const int BLOCK_TCHAIN = 9;

	// Layout characters in the order of the block values above.
	private const string BLOCK_CHARS = ".wghx12cdt";

	private static StageManager _instance;

	private List<int[,]> _layouts = new List<int[,]>();
	private List<int> _targets = new List<int>();

	private int[,] _data = new int[0, 0];
	private int _currentStage = STAGE_1;

	/// <summary>
	/// A stage starts with a line "stage N target T", then its rows, top row first.
	/// </summary>
	private StageManager(){
		TextAsset asset = Resources.Load("stages") as TextAsset;
		List<string> rows = new List<string>();
		foreach (string raw in (asset.text + "\n").Split('\n')){
			string line = raw.Trim();
			if (line.StartsWith("stage") || line.Length == 0){
				AddLayout(rows);
				if (line.Length > 0){
					string[] words = line.Split(' ');
					_targets.Add(int.Parse(words[3]));
				}
			}else if (!line.StartsWith("//")){
				rows.Add(line);
			}
		}
	}

	private void AddLayout(List<string> rows){
		if (rows.Count == 0){
			return;
		}
		int[,] layout = new int[rows.Count, rows[0].Length];
		for (int i = 0; i < rows.Count; i++){
			for (int j = 0; j < rows[i].Length; j++){
				layout[rows.Count - 1 - i, j] = BLOCK_CHARS.IndexOf(rows[i][j]);
			}
		}
		_layouts.Add(layout);
		rows.Clear();
	}

	public static StageManager GetInstance(){
		if (_instance == null){
			_instance = new StageManager();
		}
		return _instance;
	}

	public int CurrentStage
	{
		get{
			return _currentStage;
		}
	}

	public void GotoStage(int stage){
		_currentStage = stage;
	}

	public void GotoNextStage(){
		_currentStage++;
	}

	/// <summary>
	/// A fresh copy of the stage's layout, which becomes the stage in play; a stage past the last
	/// layout plays the last one.
	/// </summary>
	public void ReInitStageData(int stage){
		int index = System.Math.Min(stage, _layouts.Count) - 1;
		_currentStage = stage;
		_data = (int[,])_layouts[index].Clone();
		GameView.GetInstance().Target = _targets[index];
	}

	private bool Is(int x, int y, int block){
		if (x < 0 || x >= _data.GetLength(0) || y < 0 || y >= _data.GetLength(1)){
			return false;
		}
		return _data[x, y] == block;
	}

	public bool BackgroundBlockWall(int x, int y){
		return Is(x, y, BLOCK_HOLE) || Is(x, y, BLOCK_WALL1) || Is(x, y, BLOCK_WALL2);
	}

	public bool BackgroundBlockWall1(int x, int y){
		return Is(x, y, BLOCK_WALL1);
	}

	public bool BackgroundBlockWall2(int x, int y){
		return Is(x, y, BLOCK_WALL2);
	}

	public bool BackgroundBlockChain(int x, int y){
		return Is(x, y, BLOCK_CHAIN);
	}

	public bool BackgroundBlockDChain(int x, int y){
		return Is(x, y, BLOCK_DCHAIN);
	}

	public bool BackgroundBlockTChain(int x, int y){
		return Is(x, y, BLOCK_TCHAIN);
	}

	public bool BackgroundBlockGold(int x, int y){
		return Is(x, y, BLOCK_GOLD);
	}

	public bool BackgroundBlockGold_H(int x, int y){
		return Is(x, y, BLOCK_GOLD_H);
	}

	public bool BackgroundBlockBlank(int x, int y){
		return Is(x, y, BLOCK_BLANK);
	}

	public bool BackgroundBlockBLANK_W(int x, int y){
		return Is(x, y, BLOCK_BLANK_W);
	}

	public void SetBackgroundBlank(int x, int y){
		_data[x, y] = BLOCK_BLANK;
	}

	public void SetBackgroundChain1(int x, int y){
		_data[x, y] = BLOCK_CHAIN;
	}

	public void SetBackgroundChain2(int x, int y){
		_data[x, y] = BLOCK_DCHAIN;
	}

	public void SetBackgroundWall1(int x, int y){
		_data[x, y] = BLOCK_WALL1;
	}

	public void SetBackgroundGold(int x, int y){
		_data[x, y] = BLOCK_GOLD;
		CheckCleared();
	}

	public void SetBackgroundGoldH(int x, int y){
		_data[x, y] = BLOCK_GOLD_H;
		CheckCleared();
	}

	/// <summary>
	/// After a cell turns gold: the stage is won when it was the last cell to clear, otherwise the
	/// engine may tell what is left.
	/// </summary>
	private void CheckCleared(){
		if (GetStonesNum() == 0 && GetBlankNum() == 0){
			GameEngine.GetInstance().GameVictoryPending();
		}else{
			GameEngine.GetInstance().CheckLefts();
		}
	}

	private int Count(params int[] blocks){
		int count = 0;
		foreach (int block in _data){
			if (System.Array.IndexOf(blocks, block) >= 0){
				count++;
			}
		}
		return count;
	}

	public int WallBlockNum
	{
		get{
			return Count(BLOCK_HOLE, BLOCK_WALL1, BLOCK_WALL2);
		}
	}

	public int GetStonesNum(){
		return Count(BLOCK_WALL1, BLOCK_WALL2);
	}

	/// <summary>
	/// Cells left to clear other than stones: blank ones and chained cubes.
	/// </summary>
	public int GetBlankNum(){
		return Count(BLOCK_BLANK, BLOCK_BLANK_W, BLOCK_CHAIN, BLOCK_DCHAIN, BLOCK_TCHAIN);
	}
}
