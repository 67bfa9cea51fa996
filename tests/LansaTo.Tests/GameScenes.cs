// Game-scene helpers: game scenes, built by the example's builders, opened as the app opens them, a few objects for
// a test of one component, and the taps a player makes.
using System;
using System.Collections.Generic;
using System.Linq;
using LansaTo.Core;
using LansaTo.Example;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LansaTo.Tests;

public static class GameScenes
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent, true, typeof(T)).GetComponent<T>();
    public static AudioClip Clip(string name) => new AudioClip { name = name };
    public static Vector3 ScreenOf(Component c) => Camera.main.WorldToScreenPoint(c.transform.position);
    public static void Tap(Component c) => c.GetComponent<TapGesture>().Tap();

    // Loads a scene of a few objects built by the test straight from the build list.
    public static void Load(string scene, Action build)
    {
        if (!SceneManager.BuildScenes.Contains(scene)) SceneManager.BuildScenes.Add(scene);
        SceneManager.Register(scene, build);
        SceneManager.LoadScene(scene);
        EngineHost.Step();
    }

    // Boots the app against the stand-in server (content and bundles downloaded), then opens the game scene, built by
    // the example's builder, from its downloaded bundle through scene navigation, as its carousel frame does.
    public static void OpenThroughApp(string scene)
    {
        Boot.InstallPackage();
        Boot.RegisterScenes();
        if (Boot.Run(20000) != 0) throw new InvalidOperationException("the app did not boot");
        TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
        EngineHost.RunFor(0.5f);
        SceneNavigation.Instance.LoadSceneStack(scene);
        TestApp.RunUntil(() => TestApp.ActiveScene == scene);
        EngineHost.Step();
    }

    public static void TapThrough(TutorialController tutorial)
    {
        var tap = tutorial.GetComponentInChildren<TapGesture>();
        for (int i = 0; i < 20 && tap.gameObject.activeSelf; i++) tap.Tap();
    }
}
