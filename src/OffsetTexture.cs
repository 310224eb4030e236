/*
 * Scrolls the main texture sideways in fixed steps at a set interval, with a random starting frame
 * and slightly randomized timing for each object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Offset texture.
/// render is tiling, not use anttialis.
/// </summary>
[System.Serializable]
public class OffsetTexture : MonoBehaviour
{
    public float step = 0.25f;
    public float time = 0.05f;

    // Use this for initialization
    public void Start ()
    {
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.0125f, 0));
        StartCoroutine(Work());
    }

    public IEnumerator Work ()
    {
        // The integer Random.Range excludes its max, so with step 0.25 the start offset is 0,
        // 0.25, 0.5 or 0.75.
        float offset = Random.Range(0,4) * step;
        time *= Random.Range(0.9f, 1.1f);
        while(true)
        {
            offset += step;
            // Wraps the offset: 0.75+0.25 gives 1.0, which is kept, and the next step gives 1.25,
            // which becomes 0.25.
            if(offset > 1) offset--;
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
            yield return new WaitForSeconds(time);
        }
    }
}
