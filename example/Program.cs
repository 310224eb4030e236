/*
 * Builds a main menu object with its screens, a message text and a fade component, plus separate
 * service and input objects, then drives it from the command line. Each argument is sent to the
 * menu as a message name, with an optional integer after a colon, and the loaded level is printed
 * after each one. With no arguments it instead reports whether the main screen and banner are
 * shown, and the current language and one translated label.
 */
using System;
using UnityEngine;

// Does the engine's part for the main menu: builds its scene, runs its frames and presses its buttons.
public static class Program
{
	public static void Main(string[] args)
	{
		GameObject menu = new GameObject("MainMenu");
		menu.AddComponent<FadeInOut>();
		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		mainMenu.mainScreen = new GameObject("MainScreen");
		mainMenu.messageScreen = new GameObject("MessageScreen");
		// The message screen starts inactive, and the message text is parented under it so that it
		// hides and shows with that screen.
		mainMenu.messageScreen.SetActive(false);
		mainMenu.messageText = new GameObject("MessageText").AddComponent<TextMesh>();
		mainMenu.messageText.transform.parent = mainMenu.messageScreen.transform;

		GameObject kept = new GameObject("Services");
		kept.AddComponent<TranslateUpdater>();
		kept.AddComponent<OfferWall>();
		kept.AddComponent<ShopManagerBase>();
		new GameObject("Input").AddComponent<MUI_Input>();

		Engine.Run(1);
		foreach (string arg in args)
		{
			// Stops sending once the menu object has been destroyed, since a message could no
			// longer reach it.
			if (!menu) break;
			// For example "StartMission:3" sends StartMission with 3, while "Play" is sent with no
			// argument; a non-numeric part after the colon makes int.Parse throw.
			string[] parts = arg.Split(':');
			if (parts.Length > 1) menu.SendMessage(parts[0], int.Parse(parts[1]));
			else menu.SendMessage(parts[0]);
			Engine.Run(0.5f);
			Console.WriteLine("Level: " + (Application.isQuitting ? "(quit)" : Application.loadedLevelName));
		}
		if (args.Length == 0)
		{
			Engine.Run(3);
			Console.WriteLine("Main screen shown: " + MainMenu.IsMainScreenDisplayed());
			Console.WriteLine("Banner shown: " + AdManager.bannerShown);
			Console.WriteLine("Language: " + Trl.ID() + ", cash label: " + Trl.Get("tCash"));
		}
		// Quits only if nothing earlier in the run has already started quitting.
		if (!Application.isQuitting) Application.Quit();
	}
}
