// Test helpers: every test starts from a torn-down engine with the example's scene builders, a
// seeded Random, the usual screen and no pause left over; the engine is one static world, so tests
// run one at a time.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Loads a scene as the example does, after a full reset.</summary>
    public static void Start(string scene, int seed = 1)
    {
        Host.Reset();
        Host.Output = null;
        Host.SetScreen(1920, 1080);
        Kit.SetStatic(typeof(LoadToScene), "_IsLoading", false);
        Kit.SetStatic(typeof(TopHUD), "_IsPaused", false);
        Kit.SetStatic(typeof(TopHUD), "_TutStarted", false);
        Kit.SetStatic(typeof(TopHUD), "OnPause", null);
        Kit.SetStatic(typeof(TopHUD), "OnUnPause", null);
        Random.InitState(seed);
        Scenes.RegisterAll();
        if (scene != null) Host.LoadScene(scene);
    }

    /// <summary>Loads a scene made by the test itself, for parts that no scene of the game places.</summary>
    public static void Start(string scene, System.Action build, int seed = 1)
    {
        Start(null, seed);
        Host.RegisterScene(scene, () => { Kit.Begin(); build(); Kit.End(); });
        Host.LoadScene(scene);
    }

    /// <summary>Runs frames until the condition holds or the time runs out; returns whether it held.</summary>
    public static bool Until(System.Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            if (Time.time >= end) return false;
            Host.Step(Host.FrameLength);
        }
        return true;
    }

    public static bool Logged(string text) { return Host.Lines.Any(l => l.Contains(text)); }

    public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
}
