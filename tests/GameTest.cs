using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh world, its own prefs file and the start's scenes, and types lines as a player would.</summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.GetTempFileName();

    protected GameTest() { File.Delete(prefs); }

    protected void Start(params string[] settings)
    {
        Dispose();
        // A fixed seed, so each test sees the same bots and pickups on every run.
        UnityEngine.Random.InitState(5);
        Host.Setup(new[] { "--prefs", prefs }.Concat(settings).ToArray());
    }

    /// <summary>Runs the lines through the start and returns what it printed.</summary>
    protected string Type(params string[] lines)
    {
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { foreach (string line in lines) Host.Execute(line); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    protected static GameObject[] Bots => GameObject.FindGameObjectsWithTag("Bot");

    /// <summary>Logged in, in the arena, past the 3 s of spawn protection unless asked otherwise.</summary>
    protected void EnterArena(float seconds = 3.2f)
    {
        Start();
        Type("wait 1", "tap PlayButton", "wait " + seconds);
    }

    public void Dispose()
    {
        Host.master?.Stop();
        Host.master = null;
        Engine.Reset();
    }
}
