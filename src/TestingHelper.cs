/*
 * Persistent test helper that, while testingMode is on and the screenshot shortcut is pressed,
 * captures the game window at two fixed resolutions and then restores the original windowed size.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TestingHelper : MonoBehaviour
{						
		public static bool testingMode;
		
		public static int screenNum=1;
		
		public void  Start (){
			DontDestroyOnLoad(gameObject);
		}	
		
		public void  Update (){
			if(testingMode && Input.GetKeyDown(KeyboardShortcuts.GetKeyCode(KbdShortcut.Testing_TakeScreenshot)))		
			{
				StartCoroutine(TakeScreenshotAllRes());	
			}
		}
		
		public IEnumerator TakeScreenshotAllRes(){			
			int currWidth = Screen.width;
			int currHeight = Screen.height;
			
			for(int i=0; i<=1; i++) 
			{					
				int width; int height;
				switch(i)   
				{   
				  case(0):   
					width = 1920;
					height = 1080;
				  break;   
				  case(1):   
					width = 1440;
					height = 900;
				  break;				  
				  default:   
					width = 1920;
					height = 1080;
				  break;   
				} 
				
				Screen.SetResolution(width, height, false);	 
				
				// Waits one frame so the new resolution takes effect, then waits for end of frame
				// so the capture holds a fully rendered image.
				yield return null;
				yield return new WaitForEndOfFrame();	
				
				// The name uses the actual Screen size, not the requested one, and both shots of
				// one run share the same screenNum.
				Application.CaptureScreenshot("Screenshot_" + Screen.width+"x"+Screen.height +"_"+ (screenNum) + ".png");
				yield return null;
			}	
			
			screenNum++;
			
			Screen.SetResolution(currWidth, currHeight, false);
		}		
}
