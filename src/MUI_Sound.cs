/*
 * Plays clip i through the AudioSource of the instance that woke last; nothing happens when no
 * instance exists.
 */
using UnityEngine;

[System.Serializable]
public class MUI_Sound : MonoBehaviour
{
	public AudioClip[] clips;
	public static MUI_Sound instance;

	public void Awake() { instance = this; }

	public static void Play(int i)
	{
		if (!instance) return;
		instance.audio.clip = instance.clips[i];
		instance.audio.Play();
	}
}
