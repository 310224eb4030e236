/*
 * Controls a pannable, zoomable menu board. Start places the transform at fixed offsets from its
 * parent's position, clamps its zoom, makes sure a Cash save key exists and applies the tilt. Each
 * frame, MUI_Input zoom takes precedence over drag. Both zoom and drag move the transform within
 * limits offset by the parent position. Coroutines fade out and load other scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

//MenuController
[Serializable]
public class Menu : MonoBehaviour 
{
	public TextMesh cashText;
	
	public GameObject noScrollWhenThisActive;
	public bool 	 noScrollAtAll;
	
	
	private Vector3 destination;
	
	private bool drag = false;
	private int starty;
	private int startx;	
	private int zoomMin = -12;	
	private int zoomMax = -4;
	
	/// <summary>
	/// The parent's world position, captured at Start; every position limit is offset by it. It
	/// stays zero when there is no parent.
	/// </summary>
	private Vector3 addParentPos = Vector3.zero;
#region compatibilityFields
	private Vector3 mousePos;
	private bool zoom = false;
#endregion	
	
	#region Monobehavior methods
	public virtual void Start () 
	{		
		if(transform.parent)
			addParentPos = transform.parent.position;
		
		float zPlatformPosition = -7 + addParentPos.z;
        transform.position = new Vector3(transform.position.x, transform.position.y, zPlatformPosition);
		// The -7 z offset already lies inside the -12 to -4 zoom range, so this Zoom(0) clamp
		// leaves the position unchanged.
		Zoom(0);
		
        float yPlatformPosition = 1.5f + addParentPos.y;
        transform.position = new Vector3(transform.position.x, yPlatformPosition, transform.position.z);	
			
        float xPlatformPosition = 0 + addParentPos.x;
        transform.position = new Vector3(xPlatformPosition, transform.position.y, transform.position.z);		
		// The fade-in is skipped whenever a TeamManager instance exists.
		if(!TeamManager.instance)
			gameObject.SendMessage("FadeIn", 0.3f);
		
		if(!SaveWrapper.HasKey("Cash"))
			SaveWrapper.SetInt("Cash", 0);

		destination = transform.position;
				
		AdManager.CheckBannerOff();
		
		Switch2D3D();
	}
	
	public virtual void Switch2D3D()
	{
        // The board's X angle becomes 335 degrees when MUI_data.Get(7) is true and 0 otherwise.
        // UpdateButtons then copies that angle to each Upgrade-tagged object.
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

		UpdateButtons();
	}
	
	//Update texts
	public virtual void UpdateButtons()
	{
		if(cashText)
		{
			string tCash = Trl.Get("tCash");
			// The cash text is rebuilt from the saved value on each call, so code that changes
			// Cash calls this afterwards.
			cashText.text = tCash + ": " + Format.Cash(SaveWrapper.GetInt("Cash"));
		}
		
		GameObject[] upgrades = GameObject.FindGameObjectsWithTag("Upgrade");
		foreach(GameObject up in upgrades)
		{
            float value = transform.localEulerAngles.x;
            up.transform.localEulerAngles = new Vector3(value, up.transform.localEulerAngles.y, up.transform.localEulerAngles.z);
		}
	}
	
	//Drag menu
	public virtual void Scroll(Vector2 v)
	{	
		if(noScrollAtAll)
			return; 
		
		if(noScrollWhenThisActive && noScrollWhenThisActive.activeSelf)
			return;
		
		// Example: at a screen width of 1080 the base power is about 0.0102. At z -7 relative to
		// the parent, the factor is 1 + (7 - 5)/5 = 1.4, so a 100-pixel drag moves about 1.43
		// units. A more negative z moves the board further per pixel.
		float power = 11f/Screen.width;
		// zoom the more, the better
		power *= 1 + (- ( transform.position.z - addParentPos.z) -5)/5f;
		
		// Subtracting moves the board against the drag vector. The Vector3 cast gives z = 0, so a
		// drag never changes zoom.
		transform.position = transform.position - (Vector3)(power * v);

		// X is limited to ±7 and Y to -22..9 around the parent position.
		float newX = Mathf.Clamp(transform.position.x, -7 + addParentPos.x, 7 + addParentPos.x);
        transform.position = new Vector3(newX, transform.position.y, transform.position.z);

		float newY = Mathf.Clamp(transform.position.y, -22 + addParentPos.y, 9 + addParentPos.y);
        transform.position = new Vector3(transform.position.x, newY, transform.position.z);			
}
	
	public virtual void Zoom(float a)
	{
		// Zoom and Scroll both do nothing while noScrollAtAll is set or the blocking object is
		// active.
		if(noScrollAtAll)
			return; 
		
		if(noScrollWhenThisActive && noScrollWhenThisActive.activeSelf)
			return;
		
		float newZ = Mathf.Clamp(transform.position.z + a, zoomMin + addParentPos.z, zoomMax + addParentPos.z);
        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);			
	}
	
	public virtual void Update()
	{
		// new input - desktop/iOS/Android
		if(MUI_Input.zoom) 
			Zoom(MUI_Input.zoomVal);
		else if(MUI_Input.drag)
			Scroll(MUI_Input.vDrag);		
		else
		{
			// support testingMode
			bool isInTestingMode = TestingHelper.testingMode;
			// Only in testing mode, and only on frames with no zoom or drag input, the testing key
			// adds 1000 cash and refreshes the text.
			if(isInTestingMode && Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Testing_Cash)))
		    {
		        SaveWrapper.SetInt("Cash", SaveWrapper.GetInt("Cash") + 1000);
		        UpdateButtons();
		    }			
		}
	}
	#endregion
	
	#region coroutines
	public virtual IEnumerator MainMenu()
	{
		// Difficulty is reset to 0 before returning to the main menu, whereas Play keeps the
		// current value.
		MissionManager.difficulty = 0;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);		
		Application.LoadLevel ("mainmenu");
	}	
	
	public virtual IEnumerator Play()
	{
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel ("missions");
	}
	
	public virtual IEnumerator StartShop()
	{
		MissionManager.difficulty = 2;
		gameObject.SendMessage("FadeOut", 0.35f);
		yield return new WaitForSeconds(0.3f);		
		Application.LoadLevel ("shop");
	}
	#endregion
	
}
