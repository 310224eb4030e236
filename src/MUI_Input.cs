/*
 * Turns touch or mouse input into static zoom and drag values on each frame, for other code to
 * read. Zoom takes priority, so a frame that zooms reports no drag.
 */
using UnityEngine;

[System.Serializable]
public class MUI_Input : MonoBehaviour
{
	public static KeyCode backKeyCode = KeyCode.Escape;
	public static bool drag;
	public static Vector2 vDrag;
	public static bool zoom;
	public static float zoomVal;

	private Vector3 lastMousePos;

	public void Update()
	{
		// All outputs are reset first, so each value lasts only for the frame in which it was
		// measured.
		zoom = false;
		zoomVal = 0;
		drag = false;
		vDrag = Vector2.zero;
		if (Input.touchCount == 2)
		{
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);
			float now = (t0.position - t1.position).magnitude;
			float before = ((t0.position - t0.deltaPosition) - (t1.position - t1.deltaPosition)).magnitude;
			// The pinch change is scaled by screen height. For example, fingers spreading 36
			// pixels apart on a 1080-high screen give 36*30/1080 = 1.
			zoomVal = (now - before) * 30 / Screen.height;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") != 0)
			zoomVal = Input.GetAxis("Mouse ScrollWheel") * 5;
		zoom = zoomVal != 0;
		if (zoom) return;

		// A mouse drag skips the frame on which the button goes down, because lastMousePos still
		// holds the position from before the press.
		if (Input.touchCount == 1)
			vDrag = Input.GetTouch(0).deltaPosition;
		else if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
			vDrag = Input.mousePosition - lastMousePos;
		drag = vDrag != Vector2.zero;
		lastMousePos = Input.mousePosition;
	}
}
