/*
 * Serializable record binding a KbdShortcut to a KeyCode, with a customizable flag.
 */
using UnityEngine;

[System.Serializable]
public class KbdShortcutCode
{
	public KbdShortcut shortcut;
	public KeyCode key;
	public bool customizable;

	public KbdShortcutCode(KbdShortcut _shortcut,KeyCode _key,bool _customizable)	{
		shortcut = _shortcut;
		key = _key;
		customizable = _customizable;
	}
}
