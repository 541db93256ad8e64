using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game as the player does, from a reset world with empty saves, and drives it with the
/// player's own commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Restart();
        Application.logMessageReceived += OnLog;
    }

    /// <summary>
    /// A new start of the player on the same saves.
    /// </summary>
    protected void Restart()
    {
        Engine.Reset(saves);
        PlayerData.Init();
        Game.Setup();
    }

    /// <summary>
    /// Saved progress, as if the level had been completed with that many stars.
    /// </summary>
    protected static void Complete(string level, int stars)
    {
        var info = Game.Assets.Parks.SelectMany(park => park.Levels).Single(l => l.name == level).GetSaveInfo();
        info.IsCompleted = true;
        info.StarsCount = stars;
        PlayerData.Save();
    }

    protected void Start(string scene = "Menu")
    {
        Game.Start(scene);
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Run(command);
        }
    }

    protected List<string> Shown()
    {
        return Commands.Shown();
    }

    protected GameObject Find(string path)
    {
        var found = Commands.Find(path);
        Assert.True(found != null, "no active object at " + path);
        return found;
    }

    protected string TextAt(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset(saves);
        if (Directory.Exists(saves))
        {
            Directory.Delete(saves, true);
        }
    }
}
