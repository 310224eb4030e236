/*
 * Gives every xUnit test class a fresh world: the constructor creates a unique temp folder, points
 * the prefs file and cloud save folder into it, clears the proxy, resets the engine and service
 * classes, and puts the game's statics back to fixed start values. Dispose resets the engine again
 * and deletes the folder. ServerScene adds a local ContentServer over dir/site and routes web
 * requests to it through http_proxy. Recorder logs the messages sent to it. Test classes run one
 * at a time because all of this is process-wide static state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine, an empty save and the game's statics at their start values.
public abstract class Scene : IDisposable
{
	/// <summary>
	/// The Guid in "N" format is 32 hex digits with no hyphens, so each instance gets its own
	/// folder and never reads a save left by another test.
	/// </summary>
	protected string dir = Path.Combine(Path.GetTempPath(), "td-tests-" + Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		Directory.CreateDirectory(dir);
		// The prefs file and the cloud folder both sit under dir, so the recursive delete in
		// Dispose removes all saved state of the test.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(dir, "prefs.txt"));
		Environment.SetEnvironmentVariable("CLOUD_SAVE_DIR", Path.Combine(dir, "cloud"));
		// Setting the variable to null removes it. ServerScene sets it again after this
		// constructor, because a base constructor always runs before the derived one.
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
		// realPrices is private and static, so it is reached by reflection and set with a null
		// target. If the field is renamed, GetField returns null and every test fails here with a
		// NullReferenceException.
		typeof(ShopManagerBase).GetField("realPrices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		AndroidJavaObject.installedPackages.Clear();
		ServerWWW.pendingSkuItems = "";
		Platform.androidXiaomi = false;
		Window_KeyboardCustomization.openedFromShortcut = false;
		Button.Unlock();
		Trl.Init();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// Recursive delete also removes the site folder and anything the test wrote.
		Directory.Delete(dir, true);
	}

	protected static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Time here is simulated at 1/30 s per step, not wall clock, so the default of 10 allows at
	/// most 300 steps. done is checked before each step, so nothing runs if it is already true. A
	/// timeout returns silently, so callers must assert afterwards. Sleep(1) lets other threads run
	/// between frames.
	/// </summary>
	protected static void RunUntil(Func<bool> done, float seconds = 10)
	{
		for (float t = 0; t < seconds && !done(); t += 1 / 30f)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
	}
}

// A scene whose web requests reach a ContentServer serving the folder site/.
public abstract class ServerScene : Scene
{
	protected ContentServer server;

	protected ServerScene()
	{
		// Serve writes into this subfolder, so it must exist before the first Serve call.
		Directory.CreateDirectory(Path.Combine(dir, "site", "ZombieDefense"));
		server = new ContentServer(Path.Combine(dir, "site"));
		// This runs after the base constructor has cleared http_proxy, so web requests now reach
		// the server.
		Environment.SetEnvironmentVariable("http_proxy", server.Url);
	}

	public override void Dispose()
	{
		// The server stops before base.Dispose deletes the folder it serves from.
		server.Dispose();
		base.Dispose();
	}

	/// <summary>
	/// Overwrites an existing file, so a test can replace served content.
	/// </summary>
	protected void Serve(string file, string text) { File.WriteAllText(Path.Combine(dir, "site", "ZombieDefense", file), text); }
}

// Stands where the scene has a receiver for a message the tested script sends.
public class Recorder : MonoBehaviour
{
	/// <summary>
	/// The methods are private and are reached only through SendMessage by name. calls keeps them
	/// in arrival order.
	/// </summary>
	public System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
	void UpdateButtons() { calls.Add("UpdateButtons"); }
	void Clicked(int i) { calls.Add("Clicked " + i); }
	void UpdateScale() { calls.Add("UpdateScale"); }
}
