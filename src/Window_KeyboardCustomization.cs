/*
 * Keeps a static flag that OnOpeningFromShortcut sets; nothing here clears it.
 */
using UnityEngine;

[System.Serializable]
public class Window_KeyboardCustomization : MonoBehaviour
{
	public static bool openedFromShortcut;

	public static void OnOpeningFromShortcut()
	{
		openedFromShortcut = true;
	}
}
