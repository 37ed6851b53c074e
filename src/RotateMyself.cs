using UnityEngine;

public class RotateMyself : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 2 degrees about local z every frame, so the speed follows the frame rate; at 60
		// fps that is 120 degrees per second.
		transform.Rotate (new Vector3(0, 0, 1), 2);
	}
}
