/*
 * Passes every call straight to PlayerPrefs. Missing keys therefore read as 0, and writes may stay
 * in memory until Save or quit.
 */
using UnityEngine;

/// <summary>
/// The game's save, kept in PlayerPrefs under the same keys.
/// </summary>
public static class SaveWrapper
{
	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public static void Save() { PlayerPrefs.Save(); }
}
