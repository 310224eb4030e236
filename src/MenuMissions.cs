/*
 * Controls the mission-select board. Start fades in, sends Init and UpdateButtons to this object's
 * components, and zooms further out on physically tall screens. It then applies the tilt, which
 * also re-clamps the position. Zoom limits are absolute public fields, and the scroll limits
 * depend on MUI_data.Get(7). Update routes MUI_Input zoom before drag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[Serializable]
public class MenuMissions : MonoBehaviour 
{
	private Vector3 destination;
	
	private bool drag = false;	
	private int starty;
	private int startx;	
	
	public int zoomMin = -8;
	public int zoomMax = -4;
	
	public GameObject noScrollWhenThisActive;
#region Monobehavior methods	
	public virtual void Start () 
	{
		gameObject.SendMessage("FadeIn", 0.3f);
		
		if(!SaveWrapper.HasKey("Cash"))
			SaveWrapper.SetInt("Cash", 0);
		
		destination = transform.position;
		
		// These messages use the default options, so Unity logs an error unless a component on
		// this object handles them.
		gameObject.SendMessage("Init");
		gameObject.SendMessage("UpdateButtons");
		
		// slightly zoom our ladders
		float tabletCorrection = Mathf.Clamp(25.4f * Screen.height / Screen.dpi, 40, 150);
		
		if(tabletCorrection > 90)
		{
			float tabletCorrection2 = tabletCorrection / 90;
			
			Vector3 trCenter = transform.position;
			float newZoom = transform.position.z * tabletCorrection2;

			transform.position = new Vector3(trCenter.x, trCenter.y, newZoom);
			Zoom(0); // set min/max
		}
		
		Switch2D3D();
	}
	
	public virtual void Switch2D3D()
	{
        if(MUI_data.Get(7))
        {
			int value = 335;
			transform.localEulerAngles = new Vector3(value, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }
        else
        {
			int value = 0;
			transform.localEulerAngles = new Vector3(value, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }

		// A zero vector moves nothing but re-applies the clamp, because the limits differ between
		// the two tilt states.
		Scroll(Vector2.zero);
	}
	
	public virtual void Zoom(float a)
	{
		float newZ = Mathf.Clamp(transform.position.z + a, zoomMin, zoomMax);
        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
	}	
	
	//Drag menu
	public virtual void Scroll(Vector2 v)
	{	
		if(noScrollWhenThisActive && noScrollWhenThisActive.activeSelf)
			return;
		
		// Power is based on screen height rather than width. The factor is 1 at z -5 and 1.6 at z
		// -8.
		float power = 16f / Screen.height;
		// zoom the more, the better
		power *= 1 + (-( transform.position.z ) -5)/5f;
		
		transform.position = transform.position - (Vector3)(power * v);
	
		// Untilted, x may range over ±8 and y over -15..12. Tilted, x is narrowed to ±2 and y to
		// -19..6.
		if(!MUI_data.Get(7))
		{
			float newX = Mathf.Clamp(transform.position.x, -8, 8);
	        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
	
			float newY = Mathf.Clamp(transform.position.y, -15, 12);
	        transform.position = new Vector3(transform.position.x, newY, transform.position.z);			
		}
		else
		{
			float newX = Mathf.Clamp(transform.position.x, -2, 2);
	        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
	
			float newY = Mathf.Clamp(transform.position.y, -19, 6);
	        transform.position = new Vector3(transform.position.x, newY, transform.position.z);					
		}
	}
	
	/// <summary>
	/// Clears drag at once, then waits three frames before Button.Unlock.
	/// </summary>
	public virtual IEnumerator AfterDrag()
	{
		drag = false;
		yield return null;
		yield return null;
		yield return null;
		Button.Unlock();		
	}
	
	public virtual void Update()
	{
		// new input - desktop/iOS/Android
		if(MUI_Input.zoom) 
			Zoom(MUI_Input.zoomVal);
		else if(MUI_Input.drag)
			Scroll(MUI_Input.vDrag);
	}
	#endregion
	
	#region coroutines
	public virtual IEnumerator MainMenu()
	{
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);		
		Application.LoadLevel ("mainmenu");
	}	

	public virtual IEnumerator Shop()
	{
		gameObject.SendMessage("FadeOut", 0.33f); 
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel ("shop");
	}
	#endregion
}
