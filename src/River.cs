using UnityEngine;

/// <summary>
/// River.
/// </summary>
[System.Serializable]
public class River : MonoBehaviour
{
	public float startx = -20;
	public float offset = 35;
	public float speed  = 2;

	// Use this for initialization
	public void Start ()
	{
	
	}
	
	// Update is called once per frame
	public void Update ()
	{
		float f;
		Vector3 v;
		v = transform.position;
		f = transform.position.x + Time.deltaTime * speed;
		v.x = f;transform.position = v;
		// Once x plus startx passes offset it jumps back by offset; with the defaults, at x > 55
		// it drops by 35, so the river loops.
		if(transform.position.x + startx > offset)
		{
			f = transform.position.x - offset;
			v = transform.position;
			v.x = f;transform.position = v;
		}
	}
}
