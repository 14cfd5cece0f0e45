// The start example: plays the engine's part (Boot) and runs the game from its logo to the main menu
// waiting for a choice. The game's logs print as they come; the end prints the level loaded and the
// menu's state. Saves go to the folder given as the argument, or to a new temporary folder.
using System;
using System.IO;
using UnityEngine;

string saves = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "start-saves-" + Guid.NewGuid().ToString("N"));
Console.WriteLine("Saves: " + saves);

Boot.Setup(saves);
bool reached = Boot.RunToMainMenu(30f);

Console.WriteLine();
Console.WriteLine("After " + Time.frameCount + " frames, " + Time.realtimeSinceStartup.ToString("0.00") + " s:");
Console.WriteLine("Level loaded: " + string.Join(", ", Boot.LevelsBuilt) + " (additively, by Logos)");
MainMenu menu = MainMenu.instance;
if (menu != null)
{
    Console.WriteLine("Main menu: " + menu.state + ", menu " + menu.menuState + ", drakkar " + menu.drakkarState
        + ", intro " + GlobalObj.instance.mainMenuIntroState);
    foreach (ButtonData b in menu.buttonData)
        if (b.obj != null)
            Console.WriteLine("  button " + b.obj.name + (b.obj.activeSelf ? " shown" : " hidden") + (b.active ? ", active" : ""));
}
Profile profile = GlobalObj.instance != null ? GlobalObj.instance.currentProfile : null;
Console.WriteLine("Current profile: " + (profile != null ? "loaded" : "none"));
Console.WriteLine("Language " + SaveData.instance.GetLanguage() + ": #PLAY_CN reads \"" + LocMgr.GetText("#PLAY_CN") + "\"");
Console.WriteLine("Exceptions in game code: " + EngineHost.Errors.Count);
Console.WriteLine(reached ? "The main menu waits for a choice." : "The main menu was not reached.");
return reached && EngineHost.Errors.Count == 0 ? 0 : 1;
