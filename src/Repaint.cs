/*
 * Gives each object a random color from a fixed RGB table and writes it to four material
 * properties, with the reflection properties at one fifth of the color.
 */
using UnityEngine;
 
/// <summary>
/// Repaint.
/// </summary>
[System.Serializable]
public class Repaint : MonoBehaviour
{      
	Vector3[] color;

    public Repaint()
    {
            // Values are given in 0–255 units and converted to Unity's 0–1 range in Start.
            color = new Vector3[] {
                new Vector3(255, 255, 255),
                new Vector3(150, 150, 150),
                new Vector3(80, 80, 80),

                new Vector3(57, 92, 65),
                new Vector3(98, 81, 56),
                new Vector3(124, 42, 44),

                new Vector3(167, 142, 0),
                new Vector3(90, 140, 160),
                new Vector3(70, 114, 186)
        };
    }

	// Use this for initialization
	public void Start ()
	{
		// The integer Random.Range excludes its max, so the index runs from 0 to 8.
		int i = Random.Range(0, color.Length);
		// For example, (150,150,150) becomes about (0.59,0.59,0.59).
		Vector3 v = color[i] / 255;
		Color c = new Color(v.x, v.y, v.z);
       
		GetComponent<Renderer>().material.SetColor("_Color", c);
		GetComponent<Renderer>().material.SetColor("_Reflection", c * 0.2f);

		GetComponent<Renderer>().material.SetColor("_ColorRL", c);
		GetComponent<Renderer>().material.SetColor("_ReflectionRL", c * 0.2f);
	}
}
