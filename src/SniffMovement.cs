/*
 * Animates the object's local transform each frame in one of the modes chosen by _type: a vertical
 * bounce, a spin about Z, nothing, or an X/Y squash-and-stretch. Start snapshots the local
 * transform, and the bounce and squash are applied relative to that snapshot, so Start must run
 * before Update. Each oscillating mode keeps its own offset and direction flag across frames.
 */
using UnityEngine;

public class SniffMovement : MonoBehaviour {
    public enum SniffType
    {
        JUMP,
        ROTATE,
        SCALE,
        SNIFF
    };

    public SniffType _type = SniffType.JUMP;

    private Vector3 _backupLPosition;
    private Vector3 _backupLScale;
    private Quaternion _backupLRotation;
    public const float    RED_FOCUS_SNIFF_MAX = 6f;
    private float     redFocusSniffOffset;
	private bool	redFocusSniffUP = true;

    private const float   BLUE_FOCUS_SNIFF_MAX = 0.8f;
    private float     blueFocusSniffOffset;
    private bool      blueFocusSniffDown = true;

    // Use this for initialization
    void Start()
    {
        _backupLPosition = this.transform.localPosition;
        _backupLRotation = this.transform.localRotation;
        _backupLScale = this.transform.localScale;
		redFocusSniffUP = true;
        redFocusSniffOffset = 0;

        blueFocusSniffOffset = 1.0f;
        blueFocusSniffDown = true;
    }

    // Update is called once per frame
    void Update()
    {
        switch (_type)
        {
            case SniffType.JUMP:
                // The offset is applied before it advances, so each frame shows the previous
                // frame's value.
                this.transform.localPosition = new Vector3(_backupLPosition.x, _backupLPosition.y + redFocusSniffOffset, _backupLPosition.z);

				if (redFocusSniffUP)
				{
					// It rises at 40 units/s and falls at 20, so with a maximum of 6 the climb
					// takes about 0.15 s and the fall 0.3 s.
					redFocusSniffOffset += 40 * Time.deltaTime;
					if (redFocusSniffOffset > RED_FOCUS_SNIFF_MAX)
					{
						redFocusSniffUP = false;
						redFocusSniffOffset = RED_FOCUS_SNIFF_MAX;
					}
				}
				else
				{
					redFocusSniffOffset -= 20 * Time.deltaTime;
					if (redFocusSniffOffset < 0)
					{
						redFocusSniffUP = true;
						redFocusSniffOffset = 0;
					}
				}
                break;
            case SniffType.ROTATE:
                // Spins at 300 degrees per second about local Z, independent of frame rate.
                this.transform.Rotate (new Vector3(0, 0, 1), 300 * Time.deltaTime);
                break;
            case SniffType.SCALE:
                // SCALE leaves the transform untouched.
                break;
            case SniffType.SNIFF:
                // X scales by the offset and Y by 2 minus it, so at 0.95 X is at 95% and Y at
                // 105%.
                this.transform.localScale = new Vector3(_backupLScale.x * blueFocusSniffOffset, _backupLScale.y* (2 - blueFocusSniffOffset), _backupLScale.z);
                if (blueFocusSniffDown)
                {
                    // At 0.06 per second, each swing between 0.95 and 1.05 takes about 1.67 s.
                    blueFocusSniffOffset -= 0.06f * Time.deltaTime;
                    if (blueFocusSniffOffset < 0.95f)
                    {
                        blueFocusSniffDown = false;
                        blueFocusSniffOffset = 0.95f;
                    }
                }
                else
                {
                    blueFocusSniffOffset += 0.06f * Time.deltaTime;
                    if (blueFocusSniffOffset > 1.05f)
                    {
                        blueFocusSniffDown = true;
                        blueFocusSniffOffset = 1.05f;
                    }
                }
                break;
        }
         
    }
}
