/*
 * Wires every SetMissionIndex button to send StartMission with its index back to this object. It
 * fills each button's Stars label for the current difficulty, and starts a mission by fading out
 * and loading its scene.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class MenuMissionButtons : MonoBehaviour
{
	public virtual void Init()
	{
		// Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden buttons are
		// wired as well.
		foreach (SetMissionIndex m in (SetMissionIndex[])Resources.FindObjectsOfTypeAll(typeof(SetMissionIndex)))
			((Button)m.GetComponent(typeof(Button))).SetParentFunParam(gameObject, "StartMission", m.missionIndex);
	}

	public virtual void UpdateButtons()
	{
		foreach (SetMissionIndex m in (SetMissionIndex[])Resources.FindObjectsOfTypeAll(typeof(SetMissionIndex)))
		{
			// Difficulty 2 and mission 5 give the key 2005.
			int key = MissionManager.difficulty * 1000 + m.missionIndex;
			int stars = MissionManager.GetStars(key, SaveWrapper.GetInt("WaveMax" + key));
			((TextMesh)m.transform.Find("Stars").GetComponent(typeof(TextMesh))).text = new string('*', stars);
		}
	}

	public virtual IEnumerator StartMission(int index)
	{
		MissionManager.mIndexD = MissionManager.difficulty * 1000 + index;
		gameObject.SendMessage("FadeOut", 0.35f);
		// Waits 0.3 s, just under the 0.35 s fade, before loading the scene.
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("mission" + index);
	}
}
