// Helpers for the mini-game tests: objects built as a game scene holds them, the pointer at world points, and the
// shared clock, score and result canvases.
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
    public static GameObject Obj(string name, Vector3 position, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }
    public static GameObject Obj(string name, Transform parent = null, params Type[] components) => Obj(name, parent ? parent.position : Vector3.zero, parent, components);
    public static T Add<T>(string name, Transform parent = null, params Type[] components) where T : Component => Obj(name, parent, components).AddComponent<T>();
    public static Sprite Sprite(string name) => Resources.Load<Sprite>(name);
    public static AudioClip Clip(string name) => Resources.Load<AudioClip>(name);
    public static Text Text(string name, Transform parent = null) => Add<Text>(name, parent);
    public static Image Image(string name, Transform parent = null) => Add<Image>(name, parent);
    public static ParticleSystem Particles(string name, Transform parent = null) => Add<ParticleSystem>(name, parent);
    public static T Box<T>(this T collider, float w, float h) where T : BoxCollider2D { collider.size = new Vector2(w, h); return collider; }

    public static T Get<T>(this object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Fills a component's empty serialized references to objects, transforms, images, texts, particles and
    /// audio sources with new child objects, and its sprites and clips with placeholders, named after the fields.</summary>
    public static T Wire<T>(this T component) where T : Component
    {
        var parts = new[] { typeof(Image), typeof(Text), typeof(ParticleSystem), typeof(AudioSource) };
        for (var t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(component) as UnityEngine.Object != null) continue;
                var type = f.FieldType;
                object value = type == typeof(Sprite) ? Sprite(f.Name) : type == typeof(AudioClip) ? Clip(f.Name)
                    : type == typeof(GameObject) ? Obj(f.Name, component.transform, typeof(Image))
                    : type == typeof(Transform) ? Obj(f.Name, component.transform).transform
                    : parts.Contains(type) ? Obj(f.Name, component.transform, type).GetComponent(type) : null;
                if (value != null) f.SetValue(component, value);
            }
        return component;
    }

    /// <summary>Loads a scene built by the code (after a camera), with a fixed random seed, and runs its first frame.</summary>
    public static void Load(string scene, Action build)
    {
        SceneManager.Register(scene, () => { Boot.BuildCamera(); build(); });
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

    public static ClockTimer Clock()
    {
        var go = Obj("Clock");
        return go.AddComponent<ClockTimer>().Set("_clock", go).Set("timerImage", Image("Fill", go.transform)).Set("timerPointer", Obj("Hand", go.transform, typeof(RectTransform)).transform);
    }

    public static CanvasScore Score() => Add<CanvasScore>("CanvasScore").Set("scoreTxt", Text("Score"));
    public static string Points => CanvasScore.canvas.Get<Text>("scoreTxt").text;

    /// <summary>The result screen: a canvas with its view, three stars and the character.</summary>
    public static VictoryCanvasController Victory()
    {
        var go = Obj("VictoryCanvas", null, typeof(Canvas));
        Transform[] Three(string name) => Enumerable.Range(0, 3).Select(i => Obj(name + i, go.transform).transform).ToArray();
        go.AddComponent<VictoryCanvasView>().Set("_stars", Three("Star")).Set("_starsParticles", Three("Sparks")).Set("_pimpGameObject", Obj("Pimp", go.transform, typeof(Animator)));
        return go.AddComponent<VictoryCanvasController>();
    }

    /// <summary>How many stars the result screen shows; -1 while it is closed.</summary>
    public static int Stars(this VictoryCanvasController victory) =>
        victory.IsOpen ? victory.GetComponent<VictoryCanvasView>().Get<Transform[]>("_stars").Count(s => s.gameObject.activeSelf) : -1;
}
