/*
 * Maps each keyboard shortcut to one Unity key, and answers key-name and key-held queries through
 * that table. Every query scans the table from the top, so lookups are linear in its length. The
 * third value of each entry is passed to the KbdShortcutCode constructor and is not read by the
 * methods here.
 */
using UnityEngine;

public static class KeyboardShortcuts
{
	/// <summary>
	/// When a shortcut appears more than once, the first entry found wins. None maps explicitly to
	/// KeyCode.None.
	/// </summary>
	public static KbdShortcutCode[] codes = new KbdShortcutCode[] {
		new KbdShortcutCode(KbdShortcut.None, KeyCode.None, false),
		new KbdShortcutCode(KbdShortcut.Back, KeyCode.Escape, false),
		new KbdShortcutCode(KbdShortcut.KeyboardHelp, KeyCode.F1, false),
		new KbdShortcutCode(KbdShortcut.ShowHidePanel, KeyCode.Tab, true),
		new KbdShortcutCode(KbdShortcut.SpeedUp, KeyCode.Equals, true),
		new KbdShortcutCode(KbdShortcut.SpeedDown, KeyCode.Minus, true),
		new KbdShortcutCode(KbdShortcut.Pause, KeyCode.P, true),
		new KbdShortcutCode(KbdShortcut.SpawnMenu, KeyCode.R, true),
		new KbdShortcutCode(KbdShortcut.SwitchGrenade, KeyCode.G, true),
		new KbdShortcutCode(KbdShortcut.Heal, KeyCode.H, true),
		new KbdShortcutCode(KbdShortcut.Upgrade, KeyCode.U, true),
		new KbdShortcutCode(KbdShortcut.ScrollLeft, KeyCode.A, true),
		new KbdShortcutCode(KbdShortcut.ScrollRight, KeyCode.D, true),
		new KbdShortcutCode(KbdShortcut.ScrollUp, KeyCode.W, true),
		new KbdShortcutCode(KbdShortcut.ScrollDown, KeyCode.S, true),
		new KbdShortcutCode(KbdShortcut.Testing_TakeScreenshot, KeyCode.F12, false),
		new KbdShortcutCode(KbdShortcut.Testing_Cash, KeyCode.F5, false),
		new KbdShortcutCode(KbdShortcut.Testing_NextWave, KeyCode.F6, false),
		new KbdShortcutCode(KbdShortcut.Testing_ClearSave, KeyCode.F7, false),
		new KbdShortcutCode(KbdShortcut.Testing_AllUpdates, KeyCode.F8, false),
		new KbdShortcutCode(KbdShortcut.Testing_AllUpdatesOff, KeyCode.F9, false)
	};

	public static KeyCode GetKeyCode(KbdShortcut shortcut)
	{
		foreach (KbdShortcutCode c in codes) if (c.shortcut == shortcut) return c.key;
		// A shortcut with no entry in the table yields KeyCode.None.
		return KeyCode.None;
	}

	/// <summary>
	/// Gives the enum member's name, not the printed symbol, e.g. "Equals" for SpeedUp.
	/// </summary>
	public static string GetKeyName(KbdShortcut shortcut) { return GetKeyCode(shortcut).ToString(); }
	/// <summary>
	/// Returns true on every frame the key is held down, not only on the frame it is pressed.
	/// </summary>
	public static bool GetKey(KbdShortcut shortcut) { return Input.GetKey(GetKeyCode(shortcut)); }
}
