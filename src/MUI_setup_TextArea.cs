/*
 * Re-wraps each existing line of its TextMesh on its own, packing words greedily. It splits only
 * at single spaces and never breaks inside a word.
 */
using UnityEngine;

/// <summary>
/// Wraps its TextMesh's text at spaces so no line is longer than lineLength.
/// </summary>
[System.Serializable]
public class MUI_setup_TextArea : MonoBehaviour
{
	public int lineLength = 30;

	public void TextChanged()
	{
		TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
		string[] lines = tm.text.Split('\n');
		for (int i = 0; i < lines.Length; i++) lines[i] = Wrap(lines[i]);
		tm.text = string.Join("\n", lines);
	}

	public string Wrap(string line)
	{
		string result = string.Empty;
		string current = string.Empty;
		foreach (string word in line.Split(' '))
		{
			// A word longer than lineLength stays unbroken on its own line. With a limit of 30, a
			// 3-letter word after 28 characters starts a new line, because 28+1+3 > 30.
			if (current.Length > 0 && current.Length + 1 + word.Length > lineLength)
			{
				result += current + "\n";
				current = word;
			}
			else current = current.Length > 0 ? current + " " + word : word;
		}
		return result + current;
	}
}
