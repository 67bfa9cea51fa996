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
    public static AudioClip Clip(string name) => new AudioClip { name = name };
    public static Vector3 ScreenOf(Component c) => Camera.main.WorldToScreenPoint(c.transform.position);
    public static void Tap(Component c) => c.GetComponent<TapGesture>().Tap();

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
