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

    protected void Start(params string[] settings)
    {
        Engine.Reset();
        Host.Setup(new[] { "--prefs", prefs }.Concat(settings).ToArray());
    }

    protected GameTest() { File.Delete(prefs); }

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

    protected static GameObject Find(string name) => GameObject.Find(name);

    public void Dispose()
    {
        Host.master?.Stop();
        Host.master = null;
        Engine.Reset();
        File.Delete(prefs);
    }
}
