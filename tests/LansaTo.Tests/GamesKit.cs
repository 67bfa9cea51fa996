// Helpers for the mini-game tests: a game scene loaded through the example's builder, the pointer at
// world points, and the shared score and result canvases.
using System;
using System.Linq;
using System.Reflection;
using LansaTo.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LansaTo.Tests;

static class Kit
{
    public static T Get<T>(this object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Loads a game scene straight from the build list, built by the example's builder, with a fixed random
    /// seed, and runs its first frame.</summary>
    public static void Load(string scene)
    {
        Boot.RegisterScenes();
        if (!SceneManager.BuildScenes.Contains(scene)) SceneManager.BuildScenes.Add(scene);
        UnityEngine.Random.InitState(scene.Length);
        SceneManager.LoadScene(scene);
        EngineHost.Step();
    }

    static Vector3 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);
    /// <summary>Presses (or keeps pressing and moves) the pointer at a world point for a frame.</summary>
    public static void Press(Vector3 world) { Input.SetMouse(OnScreen(world), true); EngineHost.Step(); }
    public static void Release(Vector3 world) { Input.SetMouse(OnScreen(world), false); EngineHost.Step(); }
    public static void Drag(Vector3 from, Vector3 to) { Press(from); Press(to); Release(to); }

    public static string Points => CanvasScore.canvas.Get<Text>("scoreTxt").text;

    /// <summary>How many stars the result screen shows; -1 while it is closed.</summary>
    public static int Stars(this VictoryCanvasController victory) =>
        victory.IsOpen ? victory.GetComponent<VictoryCanvasView>().Get<Transform[]>("_stars").Count(s => s.gameObject.activeSelf) : -1;
}
