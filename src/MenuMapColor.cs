using System;
using UnityEngine;


[Serializable]
public class MenuMapColor : MonoBehaviour 
{
	public Material[] material;
	
	public virtual void Start()
	{
		// Difficulty indexes the material array, so it must hold an entry for every difficulty
		// value, up to 2 from the shop.
		renderer.material = material[MissionManager.difficulty];
	}
		
}
