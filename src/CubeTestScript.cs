using UnityEngine;

/// <summary>
/// A debug tile that shows the cell it stands on.
/// </summary>
public class CubeTestScript : MonoBehaviour {
	public void SetCoordinates(int x, int y){
		UILabel label = GetComponent(typeof(UILabel)) as UILabel;
		label.text = x + "," + y;
	}
}
