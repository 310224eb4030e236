/*
 * PulseOn records the current scale, Update swings the scale between 1.0 and 1.2 times that value,
 * and PulseOff restores it.
 */
using UnityEngine;

/// <summary>
/// Pulse.
/// </summary>
[System.Serializable]
public class Pulse : MonoBehaviour
{

	Vector3 startScale;
	bool pulse;

	public void PulseOn()
	{
		// Without this guard, a second call would record an already pulsed scale as the base.
		if(pulse) return;
		startScale = transform.localScale;
		pulse = true;
	}

	public void PulseOff()
	{
		if(pulse)
		{
			pulse = false;
			transform.localScale = startScale;
		}
	}



	public void Update()
	{
		if(pulse) transform.localScale = startScale * (1.1f + Mathf.Sin(Time.time * 4) * 0.1f);
	}
}
