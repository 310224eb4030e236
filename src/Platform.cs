/*
 * The platform properties read Application.platform on every access. The store-channel flags are
 * static fields set once when the type is initialized, and they can be changed later.
 */
using UnityEngine;

/// <summary>
/// Where the game runs. The store channel flags are set by the build: google on Android, steam on
/// desktops.
/// </summary>
public static class Platform
{
	public static bool google = Application.platform == RuntimePlatform.Android;
	public static bool amazonUnderground;
	public static bool amazonAppstore;
	public static bool androidAppsClub;
	public static bool androidLeTang;
	public static bool androidXiaomi;
	/// <summary>
	/// Copies desktop once, at type initialization. The Windows and macOS editors count as desktop,
	/// so steam starts true there.
	/// </summary>
	public static bool steam = desktop;

	public static bool android { get { return Application.platform == RuntimePlatform.Android; } }
	public static bool iOS { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }
	public static bool winPhone { get { return Application.platform == RuntimePlatform.WP8Player; } }
	/// <summary>
	/// Covers any of the three Windows Store player architectures.
	/// </summary>
	public static bool winStore { get { return Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerARM; } }
	public static bool winStandalone { get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; } }
	public static bool macOsStandalone { get { return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor; } }
	public static bool linuxStandalone { get { return Application.platform == RuntimePlatform.LinuxPlayer; } }
	public static bool desktop { get { return winStandalone || macOsStandalone || linuxStandalone; } }
	public static bool amazon { get { return amazonUnderground || amazonAppstore; } }
	/// <summary>
	/// A keyboard is assumed only on desktops, editors included.
	/// </summary>
	public static bool keyboardAvailable { get { return desktop; } }
	/// <summary>
	/// Reign IAP is used everywhere except Android with the google, AppsClub or LeTang channel.
	/// Because google starts true on Android, this is false there by default; on iOS it is true.
	/// </summary>
	public static bool useReignIAP { get { return !(android && (google || androidAppsClub || androidLeTang)); } }
}
