/*
 * Scales the object once at start by screen width over screen_w_default, clamped between
 * gui_scale_min and gui_scale_max. Example: at 1920 wide with a starting scale of 1, the scale is
 * 1.5 before clamping.
 */
using UnityEngine;

public class gui_screenSizeAdapt : MonoBehaviour {

	public float screen_w_default=1280;
	public int screen_w_min=800;

	private float gui_scale_default;
	public float gui_scale_min;
	public float gui_scale_max;

	void Start () {
		gui_scale_default=transform.localScale.x;

		float _scaleFactor	=	Screen.width/screen_w_default;

		Vector3 _newScale	=	Vector3.one*Mathf.Clamp(_scaleFactor*gui_scale_default,gui_scale_min,gui_scale_max);

		transform.localScale=_newScale;
	}
}
