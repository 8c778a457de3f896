using System;
using System.Globalization;

// Plays the host's part: loads the scene, then takes the player's buttons and the world's events
// as commands, one a line, and prints what the game shows after each.
var scene = Scene.Load();
Console.WriteLine(scene.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    switch (words[0])
    {
        case "start": scene.game.StartGame(); break;
        case "pause": scene.game.Pause(); break;
        case "unpause": scene.game.UnPause(); break;
        case "stop": scene.game.StopGame(); break;
        case "menu": scene.game.MainMenu(); break;
        case "kill" when words.Length > 1 && scene.Fighter(words[1]) is UnityEngine.GameObject fighter:
            fighter.GetComponent<CharacterParams>().isDeath = true;
            break;
        case "wait" when words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
            scene.Wait(seconds);
            break;
        default:
            Console.WriteLine("unknown command: " + line + " (start, pause, unpause, stop, menu, kill NAME, wait SECONDS)");
            continue;
    }
    Console.WriteLine("> " + line + ": " + scene.Status());
}
