using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene of the stand-in engine, a seeded Random and a
/// captured log.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly StringWriter log = new();
    readonly TextWriter console = Console.Out;

    protected SceneTest()
    {
        Host.Clear();
        ADManager.showInterstitial = false;
        UnityEngine.Random.InitState(1);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Clear();
    }

    /// <summary>How many times the log holds the text.</summary>
    protected int Logged(string text) => log.ToString().Split(text).Length - 1;

    protected static GameObject Make(string name, string tag = "Untagged", Vector3 at = default)
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.position = at;
        return made;
    }
}
