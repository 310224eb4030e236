/*
 * Draws a full-screen black overlay by stretching a one-pixel texture in OnGUI: FadeOut raises its
 * alpha from 0 to 1 over the given duration, and FadeIn reuses that setup but lowers it from 1 to
 * 0. Start must create the texture before any fade is drawn.
 */
using UnityEngine;

[System.Serializable]
public class FadeInOut : MonoBehaviour
{
    private Texture2D theTexture;
    private float StartTime = -2;
    private float duration;
    private Color color;
    private bool isActive;
    private bool fadeIn;

    public void Start()
    {
        theTexture = new Texture2D(1, 1);
    }

    public void FadeIn( float dur)
    {
        //start first fading out
        FadeOut( dur);
        // Set after FadeOut, which resets it to false.
        fadeIn = true;
    }

    public void FadeOut( float dur)
    {
        // register start time and full opaque color for Fade Effects
        StartTime = Time.time;
        duration = dur;
        color = Color.black;
        isActive = true;
        fadeIn = false;
    }

    // Fullscreen Fade Effects
    public void OnGUI()
    {
        if (isActive)
        {
            if (Time.time - StartTime > duration)
                isActive = false;
            else{
				if (fadeIn)
                    color.a = Mathf.Lerp( 1.0f, 0.0f, (Time.time - StartTime) / duration);
               else
                    color.a = Mathf.Lerp(0f, 1f, (Time.time - StartTime) / duration);
                theTexture.SetPixel(0, 0, color);
                theTexture.Apply();
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), theTexture);
            }
        }
    }
}
