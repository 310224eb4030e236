/*
 * Declares serializable enums for ad networks, offer states and types, server error codes,
 * keyboard shortcuts, commander kinds and priority configuration categories.
 */
using System;
using UnityEngine;

[Serializable]
public enum AdsType {
	AdMob,
	AppLovin,
	AdinCube,
	IronSource,
	/// <summary>
	/// As the last member, num equals the count of the entries before it (4).
	/// </summary>
	num
}

#region Monetization

[Serializable]
public enum OfferState
{
	closed,
	open,
	rewardReady
}

[Serializable]
public enum OfferType
{
	/// <summary>
	/// Zero is an unassigned field's default, so such an OfferType reads as none.
	/// </summary>
	none = 0,
	install
}

[Serializable]
public enum ServerWWWErrorCode
{
	CloudSaveNotInitialized,
	CloudSaveNotLoggedIn,
	ErrorConnectingServer
}

#endregion

#region Shortcuts

[Serializable]
public enum KbdShortcut
{
	None,
	Back,
	KeyboardHelp,
	ShowHidePanel,
	SpeedUp,
	SpeedDown,
	Pause,
	SpawnMenu,
	SwitchGrenade,
	Heal,
	Upgrade,
	ScrollLeft,
	ScrollRight,
	ScrollUp,
	ScrollDown,
	Testing_TakeScreenshot,
	Testing_Cash,
	Testing_NextWave,
	Testing_ClearSave,
	Testing_AllUpdates,
	Testing_AllUpdatesOff
};

#endregion

[Serializable]
public enum CommanderType {
	none,
	addRank,
	addExplosives,
	addElectric,
	medic,
	/// <summary>
	/// num equals the count of the entries before it (5).
	/// </summary>
	num
};

[Serializable]
public enum PriorityConfigType
{
	Interstitials,
	Banners,
	Rewards
}
