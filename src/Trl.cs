/*
 * Fills TextMesh labels from one shared key-to-text table, loaded from saved prefs, else the
 * language's resource, else the English one. Get builds the table on first use and returns the key
 * when it is missing; Refresh reloads it and relabels each Trl found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translations: one "key=text" a line, "\n" for a line break. A label with this component shows
/// the text of its key.
/// </summary>
[System.Serializable]
public class Trl : MonoBehaviour
{
	public string key;

	private static Dictionary<string, string> texts;

	public void Start()
	{
		Translate();
	}

	public void Translate()
	{
		((TextMesh)GetComponent(typeof(TextMesh))).text = Get(key);
	}

	public static void Init()
	{
		string id = ID();
		string data = PlayerPrefs.GetString("loc" + id, string.Empty);
		if (data == string.Empty)
		{
			TextAsset asset = (TextAsset)Resources.Load("loc" + id);
			if (!asset) asset = (TextAsset)Resources.Load("locEN");
			if (asset) data = asset.text;
		}
		texts = new Dictionary<string, string>();
		foreach (string line in data.Split('\n'))
		{
			int i = line.IndexOf('=');
			// Only the key is trimmed: the line a = Hi\nyou (a backslash and n) gives key "a" and
			// text " Hi", a line break, "you". Later duplicate keys win.
			if (i > 0) texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}

	public static string Get(string key)
	{
		if (texts == null) Init();
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}

	public static string ID()
	{
		return PlayerPrefs.GetString("Language", "EN");
	}

	public static void SetLanguage(string id)
	{
		PlayerPrefs.SetString("Language", id);
		Init();
	}

	public static void Refresh()
	{
		Init();
		foreach (Trl t in (Trl[])Resources.FindObjectsOfTypeAll(typeof(Trl))) t.Translate();
	}
}
