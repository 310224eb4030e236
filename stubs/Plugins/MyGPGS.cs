// Stand-in for the games service (sign-in, leaderboards, cloud slots): signs in at once; cloud slots are files in the folder CLOUD_SAVE_DIR names.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class MyGPGS
{
	static bool signedIn, downloaded;
	public static Dictionary<string, long> boards = new Dictionary<string, long>();

	static string Slot(int slot)
	{
		string dir = Environment.GetEnvironmentVariable("CLOUD_SAVE_DIR") ?? "cloud";
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "slot" + slot + ".txt");
	}

	public static void Reset() { signedIn = false; downloaded = false; boards.Clear(); }
	public static void Init() { }
	public static void SignIn() { signedIn = true; }
	public static bool IsSignedIn() { return signedIn; }

	public static void SubmitScore(string board, long score)
	{
		long best;
		if (!boards.TryGetValue(board, out best) || score > best) boards[board] = score;
	}

	public static void ShowLeaderboards()
	{
		foreach (KeyValuePair<string, long> b in boards) Debug.Log("Leaderboard " + b.Key + ": " + b.Value);
	}

	public static void LoadFromCloud(int slot, bool showUI) { downloaded = true; }
	public static bool IsDownloaded() { return downloaded; }
	public static string GetData(int slot) { return File.Exists(Slot(slot)) ? File.ReadAllText(Slot(slot)) : ""; }
	public static void SaveToCloud(int slot, string data) { File.WriteAllText(Slot(slot), data); }
}
