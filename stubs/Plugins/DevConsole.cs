// Stand-in for the in-game developer console plug-in: its log goes to the engine's log.
using UnityEngine;

public static class DevConsole
{
	public static void Log(string message) { Debug.Log(message); }
}
