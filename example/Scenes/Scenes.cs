// The scene builders, one per scene name of LoadToScene.SceneName: a method Build<SceneName> of this
// partial class, each in its own file. A builder makes what Unity's scene file would hold: GameObjects
// with the game's components, their serialized fields, tags, colliders, bodies and animator states.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    public static void RegisterAll()
    {
        foreach (string name in Enum.GetNames(typeof(LoadToScene.SceneName)))
        {
            MethodInfo method = typeof(Scenes).GetMethod("Build" + name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            Action build = method != null ? (Action)Delegate.CreateDelegate(typeof(Action), method) : () => Kit.MainCamera();
            Host.RegisterScene(name, () => { Kit.Begin(); build(); Kit.End(); });
        }
    }
}
