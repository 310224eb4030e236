/*
 * Handles pinch zoom, scroll-wheel zoom and mouse or touch drag directly from Unity Input,
 * clamping the position to the public min and max vectors. Each frame, Update chooses between
 * pinch and drag. A drag beyond a threshold locks buttons, and releasing starts AfterDrag, which
 * unlocks them three frames later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[Serializable]
public class MenuZoomAndDrag : MonoBehaviour 
{
	private bool drag = false;
	
	/// <summary>
	/// Per-axis bounds: z is used by Zoom, x and y by ProcessMouseDrag.
	/// </summary>
	public Vector3 min = new Vector3(-7, -19, -5);
	public Vector3 max = new Vector3(-7, -19, -5);
#region compatibilityFields
	private Vector3 mousePos;
	private bool zoom = false;
#endregion	
	public virtual void Start () 
	{		
	}

	public virtual void ProcessMouseDrag()
	{
		// mousePos holds the previous frame's pointer, so this is the pointer movement since the
		// last frame.
		Vector3 mouse = Input.mousePosition - mousePos;
		
		// Integer division: at a screen height of 1080, a move of more than 36 pixels in one frame
		// counts as a drag and locks buttons.
		if(mouse.magnitude > Screen.height/30)
		{
			drag = true;
			Button.Lock();
		}
		
		float power = 8f/Screen.width;
		// zoom the more, the better
		power *= 1 + (- ( transform.position.z) -5)/5f;
		
		transform.position = transform.position - power * mouse;
		
		float newX = Mathf.Clamp(transform.position.x, min.x, max.x);
        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
		
		float newY = Mathf.Clamp(transform.position.y, min.y, max.y);
        transform.position = new Vector3(transform.position.x, newY, transform.position.z);     

		mousePos = Input.mousePosition;
}
	
	public virtual IEnumerator AfterDrag()
	{
		drag = false;
		yield return null;
		yield return null;
		yield return null;
		Button.Unlock();		
	}
	
	public virtual void Zoom(float a)
	{
		float newZ = Mathf.Clamp(transform.position.z + a, min.z, max.z);
        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
	}
	
	public virtual void Update()
	{
		
		// On the frame a second finger arrives or leaves, only the zoom flag changes; no zoom or
		// drag is processed that frame.
		if(!zoom && Input.touchCount == 2) // start zooming
			zoom = true;
		else if(zoom && Input.touchCount < 2) // stop zooming
			zoom = false;		
		else
		{

		// are we zooming? ios...
		if(zoom && Input.touchCount == 2 &&
		Input.GetTouch(0).phase == TouchPhase.Moved && 
		Input.GetTouch(1).phase == TouchPhase.Moved)
		{
		   // let's find out zoom power as distance between fingers
		   Vector2 diff = Input.GetTouch(0).position - Input.GetTouch(1).position;
		   Vector2 diff2 = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - 
		                    (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
		   // Example: fingers moving from 300 to 400 pixels apart on a 1000-pixel-tall screen give
		   // (400 - 300) * 30 / 1000 = 3, so spreading the fingers increases z.
		   float zoomPower = (diff.magnitude-diff2.magnitude) * 30 / Screen.height;
		   
		   Zoom(zoomPower);
		   return; // there is no more zooming/scrolling processing
		}		
			
		if(zoom) return; // don't take any drag/zoom action if zoom is in progress

		// The scroll-wheel axis is scaled by 5 and clamped like a pinch.
		Zoom(Input.GetAxis("Mouse ScrollWheel")*5);
		
		// draging menu by touch
		if(Input.GetMouseButtonDown(0))
			mousePos = Input.mousePosition;
		else if(Input.GetMouseButton(0))
		{
			ProcessMouseDrag();
		}
		else if(drag)
			StartCoroutine(AfterDrag());
		}		
	}
}
