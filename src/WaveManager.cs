/*
 * Ending the game loads the "missions" scene.
 */
using UnityEngine;

[System.Serializable]
public class WaveManager : MonoBehaviour
{
	public void EndGame()
	{
		Application.LoadLevel("missions");
	}
}
