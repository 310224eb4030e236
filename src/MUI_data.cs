using UnityEngine;

/// <summary>
/// Settings: 1 gun and effect sound, 2 voices and crate sound, 4 click sound, 6 confirm dialogs,
/// 7 tilted maps, 8 edge scrolling and its speed. Each is on, at full value, until set.
/// </summary>
public static class MUI_data
{
	public static bool Get(int i) { return PlayerPrefs.GetInt("MUI_data" + i, 1) != 0; }
	public static float GetFloat(int i) { return PlayerPrefs.GetFloat("MUI_dataF" + i, 1); }
	public static void Save() { PlayerPrefs.Save(); }
}
