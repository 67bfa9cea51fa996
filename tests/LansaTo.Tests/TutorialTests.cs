/*
 * Checks tutorials that play over a scene before the player can use it: the painting game's steps,
 * the main menu's steps that make one menu button usable at a time, a step list holding an item
 * without a button, and a slide-in TutorialCaller built from bare objects. Progress is kept in
 * PlayerPrefs under Constants.PrefsConcatNameTutorial(scene) and read by Flag, which gives 0 when
 * nothing is saved. A finished painting or main tutorial saves 4 and the slide-in one saves 1, and
 * the painting and slide-in tests show a later visit skipping the tutorial. Highlighted items are
 * moved to the Tutorial layer; layer 0 means they have been given back.
 */
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class TutorialTests
{
    public TutorialTests() => TestApp.Reset();

    static int Flag(string scene) => PlayerPrefs.GetInt(Constants.PrefsConcatNameTutorial(scene), 0);
    /// <summary>
    /// Resolved once from the layer's name; an item being highlighted sits on this layer, with its
    /// children too.
    /// </summary>
    static readonly int TutorialLayer = LayerMask.NameToLayer("Tutorial");

    [Fact]
    public void FirstVisitPlaysTheStepsThenStartsTheGameALaterVisitStartsItAtOnce()
    {
        PaintingGameTutorialController tutorial = null;
        // Each visit loads the scene anew and steps a frame before looking up the controller.
        // State gives (background shown, voice playing, House picture shown, saved flag), so one
        // tuple tells whether the tutorial or the game has the screen.
        void Visit() { Kit.Load("PaintingGame"); EngineHost.Step(); tutorial = Object.FindObjectOfType<PaintingGameTutorialController>(); }
        (bool, bool, bool, int) State() => (tutorial.background.activeSelf, tutorial.GetComponent<AudioSource>().isPlaying, PaintingGameTests.Showing("House"), Flag("PaintingGame"));

        Visit();
        var (palette, sizes) = (tutorial.highlightedItems[0], tutorial.highlightedItems[1]);
        Assert.Equal((true, true, false, 0), State());  // the game waits for the tutorial
        Assert.Equal(("tutorial-step0", true), (tutorial.GetComponent<AudioSource>().clip.name, tutorial.pimpaoPoses[0].activeSelf));
        Assert.All(palette.GetComponentsInChildren<Transform>(), t => Assert.Equal(TutorialLayer, t.gameObject.layer));
        // One tap moves to step 1: the palette returns to layer 0, the sizes item takes the
        // Tutorial layer, and step 1's clip is loaded.
        tutorial.GetComponentInChildren<TapGesture>().Tap();
        Assert.Equal((0, TutorialLayer, "tutorial-step1"), (palette.layer, sizes.layer, tutorial.GetComponent<AudioSource>().clip.name));
        // TapThrough taps the remaining steps; after that the background and voice are off, the
        // House picture shows and the flag is 4.
        TapThrough(tutorial);
        Assert.Equal((false, false, true, 4), State());
        Assert.Equal("Casa", PaintingGameTests.Name);

        Visit();  // seen: skipped, the game starts at once
        Assert.Equal((false, false, true, 4), State());
        Assert.False(tutorial.GetComponentInChildren<TapGesture>(true).gameObject.activeSelf);

        Singleton<GameManagerSingleton>.Instance.ResetAllTutorials();  // the settings button
        // ResetAllTutorials puts the flag back to 0, so the next visit plays the tutorial again.
        Visit();
        Assert.Equal((true, true, false, 0), State());
        // With tutorials disabled the game starts at once, but the flag stays 0, so the tutorial
        // is not recorded as seen.
        Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled = false;
        Visit();
        Assert.Equal((false, false, true, 0), State());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MainMenuTutorialEnablesOneMenuButtonAStepThenGivesBackAll()
    {
        ShellApp.BootToMain();
        var tutorial = TestApp.Find<MainTutorialController>();
        var (wheel, games) = (tutorial.highlightedItems[0], tutorial.highlightedItems[1]);
        var (profile, config) = (ShellApp.Find<Button>("ProfileButton"), ShellApp.Find<Button>("ConfigButton"));
        Assert.Equal((TutorialLayer, 0), (wheel.layer, games.layer));
        Assert.Equal((false, false), (profile.interactable, config.interactable));
        var tap = tutorial.GetComponentInChildren<TapGesture>();
        // Four taps walk the menu tutorial: the first moves the highlight from the wheel to the
        // games, the second makes only the profile button usable, the third only the config
        // button, and the fourth hides the tap overlay, saves 4 and makes both usable.
        tap.Tap();
        Assert.Equal((false, true), (tutorial.pimpaoPoses[0].activeSelf, tutorial.pimpaoPoses[1].activeSelf));
        Assert.Equal((0, TutorialLayer), (wheel.layer, games.layer));
        tap.Tap();
        Assert.Equal((true, false), (profile.interactable, config.interactable));
        tap.Tap();
        Assert.Equal((false, true), (profile.interactable, config.interactable));
        tap.Tap();
        Assert.False(tap.gameObject.activeSelf);
        Assert.Equal(4, Flag("Main"));
        Assert.Equal((true, true), (profile.interactable, config.interactable));
        VideoScreens.Tap(profile.gameObject);  // the menu is the player's again: the profile button opens the gate
        Assert.True(NotificationPanelController.Instance.SecurityPanelIsOpen);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MainTutorialStepOfAnItemWithoutButtonEnablesNone()
    {
        var button = Obj("Button", null, true, typeof(Image), typeof(Button)).GetComponent<Button>();
        var tutorial = Tutorial<MainTutorialController>(3, Obj("Wheel"));
        // A label comes before the button in the extended items: the label's step enables nothing,
        // and the button becomes interactable only at its own step.
        tutorial.extendedHighlightedItems.AddRange(new[] { Obj("Label"), button.gameObject });
        EngineHost.Step();
        var tap = tutorial.GetComponentInChildren<TapGesture>();
        tap.Tap();
        Assert.False(button.interactable);  // the label's step
        tap.Tap();
        Assert.True(button.interactable);
    }

    [Fact]
    public void SlideInTutorialHoldsTheMenuOnceThenGivesItBack()
    {
        // A few objects in the scene open at the start: the slide-in tutorial alone (no scene of the app holds it).
        TutorialCaller caller = null;
        GameObject canvas = null, back = null;
        Button next = null;
        // Build makes an inactive canvas with an anchor 200 units below its centre, a back object,
        // a Next button inside the canvas, and a TutorialCaller whose private fields are set by
        // name. It adds two poses, only the first active, each with its own clip, and wires Next
        // to NextStep. Calling it again creates a fresh set for the second visit.
        void Build()
        {
            canvas = Obj("TutorialCanvas", new Vector3(300, 0, 0), null);  // a canvas away from the origin
            canvas.SetActive(false);
            var anchor = Obj("Anchor", canvas.transform);
            anchor.transform.localPosition = new Vector3(0, -200, 0);
            back = Obj("Back");
            next = Obj("Next", canvas.transform, true, typeof(Image), typeof(Button)).GetComponent<Button>();
            caller = Obj("TutorialCaller", null, true, typeof(AudioSource)).AddComponent<TutorialCaller>()
                .Set("TutorialCanvas", canvas).Set("_btn", next.gameObject).Set("_backBtn", back).Set("anchor", anchor.transform);
            for (int i = 0; i < 2; i++)
            {
                caller.pimpsPoses.Add(Obj("Pose" + i, canvas.transform, i == 0));
                caller.pimpsAudios.Add(Clip("caller" + i));
            }
            next.onClick.AddListener(caller.NextStep);
        }

        Build();
        // After 0.6 s the caller has opened the canvas, hidden the back object and set
        // isPlayingTutorial, and the first pose sits at the anchor's height of -200.
        EngineHost.RunFor(0.6f);
        Assert.Equal((true, false, true), (canvas.activeSelf, back.activeSelf, GameManagerSingleton.isPlayingTutorial));
        Assert.Equal(-200, caller.pimpsPoses[0].transform.localPosition.y, 2);
        // The first Next hides pose 0 and shows pose 1 centred at x 0; by then both clips have
        // played as one-shots, in order.
        next.onClick.Invoke();
        Assert.Equal((false, true), (caller.pimpsPoses[0].activeSelf, caller.pimpsPoses[1].activeSelf));
        Assert.Equal(0, caller.pimpsPoses[1].transform.localPosition.x, 2);
        Assert.Equal(new[] { "caller0", "caller1" }, caller.GetComponent<AudioSource>().OneShots.ConvertAll(c => c.name));
        // The second Next ends it: back shows again, the static flag clears and the active scene's
        // flag is saved as 1. The canvas then closes within 0.6 s.
        next.onClick.Invoke();
        Assert.Equal((true, false, 1), (back.activeSelf, GameManagerSingleton.isPlayingTutorial, Flag(TestApp.ActiveScene)));
        EngineHost.RunFor(0.6f);
        Assert.False(canvas.activeSelf);

        Build();  // a later visit
        // With the flag at 1, the new caller leaves its canvas closed, shows back at once and
        // plays no clip.
        EngineHost.Step();
        Assert.Equal((false, true), (canvas.activeSelf, back.activeSelf));
        Assert.Empty(caller.GetComponent<AudioSource>().OneShots);
        Assert.Empty(EngineHost.Exceptions);
    }
}
