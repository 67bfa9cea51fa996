// The host's part shared by the game scenes: the prefabs every game scene holds (the result screen, the narrated
// tutorial, the clock, the score, GameAnalytics, the back button) and a stand-in for an animation event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LansaTo.Example
{
    public static class GameParts
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static GameObject Obj(string name, Vector3 position, Transform parent, params Type[] components)
        {
            var go = Obj(name, parent, true, components);
            go.transform.position = position;
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, params Type[] components) where T : Component =>
            Obj(name, parent, true, components).AddComponent<T>();

        public static ParticleSystem Particles(string name, Transform parent = null) => Add<ParticleSystem>(name, parent);

        /// <summary>The result screen prefab: three stars with their particles, the jumping character, win and lose clips.</summary>
        public static VictoryCanvasController Victory()
        {
            var go = Obj("VictoryCanvas", null, true, typeof(Canvas), typeof(AudioSource), typeof(VictoryCanvasView), typeof(VictoryCanvasAudioController));
            Transform[] Three(string name, bool active) => Enumerable.Range(0, 3).Select(i => Obj(name + i, go.transform, active).transform).ToArray();
            go.GetComponent<VictoryCanvasView>().Set("_stars", Three("Star", true)).Set("_starsParticles", Three("StarParticles", false))
                .Set("_pimpGameObject", Obj("Pimp", go.transform, true, typeof(Animator)));
            go.GetComponent<VictoryCanvasAudioController>().Set("_winSoundList", new List<AudioClip> { Shell.Clip("win") })
                .Set("_loseSoundList", new List<AudioClip> { Shell.Clip("lose") });
            return go.AddComponent<VictoryCanvasController>();
        }

        /// <summary>A scene's tutorial: narrator source, background, tap catcher, and one clip and pose a step.</summary>
        public static T Tutorial<T>(params GameObject[] highlighted) where T : TutorialController => Tutorial<T>(highlighted.Length, highlighted);

        public static T Tutorial<T>(int steps, params GameObject[] highlighted) where T : TutorialController
        {
            var go = Obj(typeof(T).Name, null, true, typeof(AudioSource));
            var tutorial = go.AddComponent<T>();
            tutorial.background = Obj("Background", go.transform, false);
            Obj("Tap", go.transform, true, typeof(TapGesture));
            for (int i = 0; i < Math.Max(1, steps); i++)
            {
                tutorial.tutorialTracks.Add(Shell.Clip("tutorial-step" + i));
                tutorial.pimpaoPoses.Add(Obj("Pose" + i, go.transform, false));
            }
            tutorial.highlightedItems.AddRange(highlighted);
            return tutorial;
        }

        public static ClockTimer Clock()
        {
            var go = Obj("Clock");
            return go.AddComponent<ClockTimer>().Set("_clock", go).Set("timerImage", Add<Image>("Fill", go.transform))
                .Set("timerPointer", Obj("Hand", go.transform, true, typeof(RectTransform)).transform);
        }

        public static CanvasScore Score() => Add<CanvasScore>("CanvasScore").Set("scoreTxt", Add<Text>("Score"));

        public static GameAnalytics Analytics() => Add<GameAnalytics>("GameAnalytics");

        /// <summary>A button whose click runs the given methods, as the scene file wires its onClick.</summary>
        public static Button Button(Component parent, string name, params UnityAction[] onClick)
        {
            var button = Obj(name, parent == null ? null : parent.transform, true, typeof(Image), typeof(Button)).GetComponent<Button>();
            foreach (var action in onClick) button.onClick.AddListener(action);
            return button;
        }

        /// <summary>A back button, on a tap or the back key, with its click: back (0), to Main (1) or, a game's, to the
        /// games carousel (2).</summary>
        public static ButtonGoToScene BackButton(Transform parent = null, int scene = 2)
        {
            var back = Obj("BackButton", parent, true, typeof(Image), typeof(Button));
            back.AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("back_click"));
            return back.AddComponent<ButtonGoToScene>().SetEnum("sceneName", scene);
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
                    object value = type == typeof(Sprite) ? Shell.Sprite(f.Name) : type == typeof(AudioClip) ? Shell.Clip(f.Name)
                        : type == typeof(GameObject) ? Obj(f.Name, component.transform, true, typeof(Image))
                        : type == typeof(Transform) ? Obj(f.Name, component.transform).transform
                        : parts.Contains(type) ? Obj(f.Name, component.transform, true, type).GetComponent(type) : null;
                    if (value != null) f.SetValue(component, value);
                }
            return component;
        }
    }

    /// <summary>Stands in for an animation event: when its clip has played for the given time, sends the message to the object.</summary>
    public class AnimationEventAt : MonoBehaviour
    {
        public string message;
        public float time;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(time);
            SendMessage(message);
        }
    }
}
