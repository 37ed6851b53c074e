using UnityEngine;

/// <summary>
/// A board-background cell. It only takes hammer taps aimed at its walls.
/// </summary>
public class GameCubeBackground : MonoBehaviour 
{
	int _xCo ;
	int _yCo ;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnPress(bool press)
	{
		// Row comes from y and column from x, which matches the tile's own (row, column) order.
		_xCo = (int)(transform.localPosition.y / GameEngine.GetInstance().tileHeight );
		_yCo = (int)(transform.localPosition.x / GameEngine.GetInstance().tileWidth );	
		
		// Wall cells stop the tap unless their wall is of type 1 or 2, which the hammer can
		// strike. Cells without a wall go on through only when blank, which the hammer gilds.
		if(StageManager.GetInstance().BackgroundBlockWall(_xCo,_yCo))
		{
			if(! StageManager.GetInstance().BackgroundBlockWall1(_xCo,_yCo)
			&& ! StageManager.GetInstance().BackgroundBlockWall2(_xCo,_yCo))
			{
				return;
			}
		}
		else if(! StageManager.GetInstance().BackgroundBlockBlank(_xCo,_yCo))
		{
			return;
		}
		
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
					// The marker goes to the cell centre, since this object's position is its
					// corner.
					ChuiScript.GetInstance().transform.localPosition = new Vector3(
						transform.localPosition.x + GameEngine.GetInstance().tileWidth/2,
						transform.localPosition.y + GameEngine.GetInstance().tileHeight/2, 
						-2);
					
					GameEngine.GetInstance().ChuiX = _xCo;
					GameEngine.GetInstance().ChuiY = _yCo;
				}
			}
		}
	}
	
	void DestroyByChui()
	{
		// The hammer cost is charged before the engine removes the wall.
		UserManager.GetInstance().UseCorns(UserManager.GetInstance().CHUI_COST_CORNS);
		
		
		MusicManager.GetInstance().PlaySE(MusicManager.SE_CLIP_DESTROY, 100, 1);
		
		GameEngine.GetInstance().DestroyWallByChui(_xCo, _yCo);
	}
	
}
