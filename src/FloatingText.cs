using UnityEngine;

/// <summary>
/// Rises by its step each frame while its label fades, then removes itself.
/// </summary>
public class FloatingText : MonoBehaviour {
	private const float FADE_PER_FRAME = 0.02f;

	public float xStep = 1f;

	private UILabel _label;

	void Start () {
		_label = transform.FindChild("textLabel").GetComponent(typeof(UILabel)) as UILabel;
	}

	void Update () {
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + xStep, transform.localPosition.z);
		_label.alpha -= FADE_PER_FRAME;
		if (_label.alpha <= 0){
			Destroy(gameObject);
		}
	}

	public void SetXStep(float step){
		xStep = step;
	}
}
