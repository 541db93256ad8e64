// Stand-in for the Unity player: the start. Loads a scene (default Menu), then runs the commands read from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Game.Setup();
        Game.Start(args.Length > 0 ? args[0] : "Menu");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Commands.Run(line);
        }
        if (!Engine.QuitRequested)
        {
            Application.Quit();
        }
    }
}
