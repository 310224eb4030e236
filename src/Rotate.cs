using UnityEngine;
 
/// <summary>
/// Anim.
/// </summary>
[System.Serializable]
public class Rotate : MonoBehaviour
{      
	// Use this for initialization
	public void Start ()
	{
	}
	
	// Update is called once per frame
	public void Update ()
	{
		// 50 degrees per second about local x, independent of frame rate.
		transform.Rotate(Time.deltaTime * 50, 0, 0);
	}
}
