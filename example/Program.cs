// The start: builds the scene, loads it and plays the game from commands typed one a line.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameScene.Build();
        SceneLoop.Load();
        SceneLoop.Run(0.1f);
        Console.WriteLine(Commands.Help);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Commands.Run(line);
            if (output != "") Console.WriteLine(output);
            // The game goes on between commands.
            SceneLoop.Run(0.1f);
            if (SceneLoop.QuitRequested) break;
        }
        // As Unity does on quit.
        PlayerPrefs.Save();
    }
}
