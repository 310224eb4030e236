/*
 * Flashes a full-screen tint by stretching a one-pixel texture in OnGUI, fading its alpha from 0.6
 * to 0 over the given duration. The color helpers start the flash and then pick the tint; Start
 * must create the texture first.
 */
using UnityEngine;

[System.Serializable]
public class ScreenFlash : MonoBehaviour
{
    private Texture2D theTexture;
    private float StartTime = -2;
    private float duration;
    private Color color;
    private bool isActive;

    public void Start()
    {
        theTexture = new Texture2D(1, 1);
    }

    public void FlashWhite( float dur)
    {
        this.Flash(dur);
        // Order is free, since Flash leaves color untouched.
        color = Color.white;
    }

    public void FlashRed( float dur)
    {
        this.Flash(dur);
        color = Color.red;
    }

    public void FlashGreen( float dur)
    {
        this.Flash(dur);
        color = Color.green;
    }

    public void FlashYellow( float dur)
    {
        this.Flash(dur);
        color = Color.yellow;
    }

    public void Flash( float dur)
    {
        // register start time for the flash effect
        StartTime = Time.time;
        duration = dur;
        isActive = true;
    }


    // Fullscreen Flash Effects
    public void OnGUI()
    {
        if (isActive)
        {
            if ((Time.time - StartTime) > duration)
                isActive = false;
            // Alpha is recomputed each frame, so halfway through it is 0.3.
            color.a = Mathf.Lerp( 0.6f, 0.0f, (Time.time - StartTime) / duration);
            theTexture.SetPixel(0, 0, color);
            theTexture.Apply();
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), theTexture);
        }
    }
}
