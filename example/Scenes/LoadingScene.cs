// LoadingScene: its LoadToScene loads the chosen scene additively, then unloads this one.
using UnityEngine;

public static partial class Scenes
{
    static void BuildLoadingScene()
    {
        Kit.MainCamera();
        Kit.Add<LoadToScene>(Kit.Make("LoadToScene"));
    }
}
