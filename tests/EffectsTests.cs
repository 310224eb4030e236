/*
 * Checks visual and tool components by running them through simulated frames and reading what they
 * draw or change: the colours recorded in GUI.drawn, transform values, material properties, files
 * written to disk and text shown on screen. Most tests create one object with Make, advance time,
 * and compare the result with the component's timing or constants.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests : Scene
{
	[Fact]
	public void FadeInClearsFromBlackAndFadeOutDarkensThenDrawingStops()
	{
		GameObject go = Make("Fade", typeof(FadeInOut));
		Engine.Step();
		go.SendMessage("FadeIn", 1f);
		Engine.Run(0.5f);
		// During FadeIn the alpha falls over time and is about half at the midpoint. Once the fade
		// is over, nothing more is drawn.
		Assert.True(GUI.drawn.First().a > GUI.drawn.Last().a);
		Assert.InRange(GUI.drawn.Last().a, 0.4f, 0.6f);
		Engine.Run(0.6f);
		int drawn = GUI.drawn.Count;
		Engine.Run(0.2f);
		Assert.Equal(drawn, GUI.drawn.Count);

		GUI.drawn.Clear();
		go.SendMessage("FadeOut", 1f);
		Engine.Run(0.9f);
		// During FadeOut the alpha rises, and the colour drawn is black.
		Assert.True(GUI.drawn.First().a < GUI.drawn.Last().a);
		Assert.Equal(0, GUI.drawn.Last().r);
	}

	[Fact]
	public void ScreenFlashShowsItsColourFadingOut()
	{
		GameObject go = Make("Flash", typeof(ScreenFlash));
		Engine.Step();
		go.SendMessage("FlashRed", 0.5f);
		Engine.Run(0.6f);
		// A red flash starts at about half alpha and has faded to 0 by the last draw.
		Color first = GUI.drawn.First();
		Assert.Equal(1, first.r);
		Assert.Equal(0, first.g);
		Assert.InRange(first.a, 0.4f, 0.6f);
		Assert.Equal(0, GUI.drawn.Last().a);
	}

	[Fact]
	public void PulseSwingsTheScaleAndPulseOffRestoresIt()
	{
		GameObject go = Make("Pulse", typeof(Pulse));
		go.transform.localScale = new Vector3(2, 2, 2);
		go.SendMessage("PulseOn");
		float min = 10, max = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Step();
			min = Mathf.Min(min, go.transform.localScale.x);
			max = Mathf.Max(max, go.transform.localScale.x);
		}
		// From a scale of 2, the pulse swings up to between 2.3 and 2.4, and PulseOff puts the
		// scale back to exactly 2 at once.
		Assert.InRange(min, 2, 2.1f);
		Assert.InRange(max, 2.3f, 2.4f);
		go.SendMessage("PulseOff");
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
	}

	[Fact]
	public void RotateTurnsFiftyDegreesASecond()
	{
		GameObject go = Make("Wheel", typeof(Rotate));
		Engine.Run(1);
		Assert.Equal(50, go.transform.localEulerAngles.x, 1);
	}

	[Fact]
	public void RiverFlowsAndLoopsBackByItsOffset()
	{
		GameObject go = Make("River", typeof(River));
		go.transform.position = new Vector3(54, 0, 0);
		Engine.Run(1);
		// Starting at x 54, one second of flow moves it to 56, which then wraps back by 35 to 21.
		Assert.Equal(56 - 35, go.transform.position.x, 2);
	}

	[Fact]
	public void OffsetTextureCyclesByItsStep()
	{
		GameObject go = Make("Sign", typeof(Renderer), typeof(OffsetTexture));
		Engine.Step();
		float[] seen = new float[10];
		for (int i = 0; i < seen.Length; i++)
		{
			seen[i] = go.renderer.material.GetTextureOffset("_MainTex").x;
			Engine.Run(0.06f);
		}
		Assert.All(seen, x => Assert.Contains(x, new[] { 0.25f, 0.5f, 0.75f, 1f }));
		// Offsets step by +0.25, and going from 1 back to 0.25 gives the -0.75 step.
		Assert.Contains(seen.Zip(seen.Skip(1), (a, b) => b - a), d => d == 0.25f);
		Assert.Contains(seen.Zip(seen.Skip(1), (a, b) => b - a), d => d == -0.75f);
	}

	[Fact]
	public void RepaintTakesAPaletteColourWithAFifthOfItAsReflection()
	{
		GameObject go = Make("House", typeof(Renderer), typeof(Repaint));
		Engine.Step();
		Color c = go.renderer.material.GetColor("_Color");
		Color r = go.renderer.material.GetColor("_Reflection");
		Assert.Contains((int)Mathf.Round(c.g * 255), new[] { 255, 150, 80, 92, 81, 42, 142, 140, 114 });
		// The reflection colour is 0.2 times the main colour, and _ColorRL copies its red channel.
		Assert.Equal(c.g * 0.2f, r.g, 4);
		Assert.Equal(c.r, go.renderer.material.GetColor("_ColorRL").r);
	}

	[Fact]
	public void FireRemovesItsObjectAfterItsTime()
	{
		GameObject go = Make("Fire", typeof(Fire));
		go.GetComponent<Fire>().time = 1;
		Engine.Run(0.9f);
		Assert.True(go);
		Engine.Run(0.2f);
		Assert.False(go);
	}

	[Fact]
	public void PoliceLightsArePlacedAndTheStarterRemovesItself()
	{
		// The lights prefab is registered first, so the starter can create it about 2 s after it
		// begins.
		Engine.Prefab("PoliceLights");
		GameObject car = Make("Police car", typeof(Police_StartLights));
		car.transform.position = new Vector3(3, 0, 4);
		Engine.Run(2.1f);
		GameObject lights = GameObject.Find("PoliceLights(Clone)");
		Assert.Equal(new Vector3(3, 0, 4), lights.transform.position);
		Assert.Null(car.GetComponent<Police_StartLights>());
	}
}

public class ToolsTests : Scene
{
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ScreenshotKeyCapturesBothResolutionsOnlyInTestingMode(bool testing)
	{
		// The working directory is switched to the test directory so the screenshots land there,
		// and the finally block restores it.
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			TestingHelper.testingMode = testing;
			Make("Helper", typeof(TestingHelper));
			Engine.Step();
			Input.PressKey(KeyboardShortcuts.GetKeyCode(KbdShortcut.Testing_TakeScreenshot));
			Engine.Run(0.3f);
			Assert.Equal(testing, File.Exists("Screenshot_1920x1080_1.png"));
			Assert.Equal(testing, File.Exists("Screenshot_1440x900_1.png"));
			// In the PNG layout, bytes 16 to 19 hold the image width big-endian: 5 × 256 + 160 =
			// 1440, matching the file name.
			if (testing) Assert.Equal(new byte[] { 0, 0, 5, 160 }, File.ReadAllBytes("Screenshot_1440x900_1.png").Skip(16).Take(4));
			// After both captures the screen is back at 1280 × 720.
			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
		}
		finally { Directory.SetCurrentDirectory(cwd); }
	}

	[Fact]
	public void ConnectionTestShowsTheAddressThenThePage()
	{
		Directory.CreateDirectory(Path.Combine(dir, "site"));
		File.WriteAllText(Path.Combine(dir, "site", "page.txt"), "It works");
		// Disposing the server at the end of the using block stops it.
		using (ContentServer server = new ContentServer(Path.Combine(dir, "site")))
		{
			GameObject go = Make("Test", typeof(TextMesh));
			go.AddComponent<ConnectionTest>().url = server.Url + "/page.txt";
			// The first frame shows the address being connected to, and the next frame shows the
			// page text.
			Engine.Step();
			Assert.Equal("Connecting to: " + server.Url + "/page.txt", go.GetComponent<TextMesh>().text);
			Engine.Step();
			Assert.Equal("It works", go.GetComponent<TextMesh>().text);
		}
	}
}
