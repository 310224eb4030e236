using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine, an empty save and the game's statics at their start values.
public abstract class Scene : IDisposable
{
	protected string dir = Path.Combine(Path.GetTempPath(), "td-tests-" + Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(dir, "prefs.txt"));
		Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", Path.Combine(dir, "cloud"));
		Environment.SetEnvironmentVariable("http_proxy", null);
		Engine.Reset();
		AdManager.Reset();
		MyGPGS.Reset();
		OnePF.OpenIAB.Reset();
		Reign.InAppPurchaseManager.Reset();
		CloudSave_UserSession.loggedIn = false;
		CloudSave_UserSession.add_sku_items = "";
		MissionManager.difficulty = 0;
		MissionManager.mIndexD = 0;
		MissionManager.wave = 0;
		TestingHelper.testingMode = false;
		TestingHelper.screenNum = 1;
		OfferWall.offersCount = 6;
		Platform.google = false;
		Platform.steam = true;
		ShopManagerBase.IAPFreeBonusItem = "";
		TranslateUpdater.versions = null;
		Button.Unlock();
		Trl.Init();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dir, true);
	}

	protected static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	protected static void RunUntil(Func<bool> done, float seconds = 10)
	{
		for (float t = 0; t < seconds && !done(); t += 1 / 30f)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
	}
}

// Stands where the scene has a receiver for a message the tested script sends.
public class Recorder : MonoBehaviour
{
	public System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
	void Init() { calls.Add("Init"); }
	void UpdateButtons() { calls.Add("UpdateButtons"); }
	void Clicked(int i) { calls.Add("Clicked " + i); }
}
