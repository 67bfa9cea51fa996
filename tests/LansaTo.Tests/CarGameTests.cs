using System.Collections.Generic;
using System.Linq;
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using LansaTo.Example;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class CarGameTests
{
    public CarGameTests() => TestApp.Reset();

    static CarManager Car => CarManager.gameManager;
    static SteerwheelAudioManager Audio => SteerwheelAudioManager.carAudioManager;
    static Image Img(string field) => Car.Get<Image>(field);
    static AudioSource Src(string field) => Audio.Get<AudioSource>(field);
    static string SpriteOf(string image) => Img(image).sprite.name;
    static void Click(string button) => GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    static bool Blinks(string lamp) => EngineHost.RunUntil(() => Car.Get<GameObject>(lamp).activeSelf, 50);

    /// <summary>Grabs the wheel at its right edge, turns it by the given degrees for some frames, and lets go.</summary>
    static void Steer(float degrees, int frames)
    {
        var wheel = Find<WheelControl>().transform;
        var a = degrees * Mathf.Deg2Rad;
        Press(wheel.position + new Vector3(1.2f, 0, 0));
        for (int i = 0; i < frames; i++) Press(wheel.position + new Vector3(1.2f * Mathf.Cos(a), 1.2f * Mathf.Sin(a), 0));
        Release(wheel.position);
        RunFor(0.6f);
    }

    [Fact]
    public void TheDashboardStartsDrivesSignalsAndStopsTheCar()
    {
        Load("SteeringWheelGame");
        var (camera, street) = (Camera.main.transform, Find<StreetAnimation>());
        RunFor(0.6f);
        Click("AcceleratorButton");
        Assert.Equal((false, Color.gray), (street.TurnOn, Img("brakeImg").color));

        // Ignition lights the dashboard, fills the gauge and starts the engine; a standing car does not steer.
        Click("KeyButton");
        RunFor(0.6f);
        Assert.Equal(("keyOnSprite", Color.white, 1f), (SpriteOf("keyImg"), Img("brakeImg").color, Img("gasImg").fillAmount));
        Assert.Contains(Audio.IgnitionSound, Src("carEffectsSource").OneShots);
        Steer(30, 20);
        Assert.Equal(0f, camera.position.x);

        // The pedal runs the road up the speeds, turbo pushes the lever, the brake takes it back.
        Click("AcceleratorButton");
        Assert.True(street.TurnOn && !Src("skySource").isPlaying);
        Click("AcceleratorButton");
        Click("AcceleratorButton");
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.max, 1.9f), (Car.indicator, Audio.GetComponent<AudioSource>().pitch));
        Assert.InRange(Img("velocimeterImg").fillAmount, 0.72f, 0.82f);
        Click("TurboLever");
        RunFor(0.2f);
        Assert.Equal((CarManager.Speed.turbo, "lever3Sprite"), (Car.indicator, SpriteOf("leverSwitchImg")));
        Click("BrakeButton");
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.min, "lever1Sprite"), (Car.indicator, SpriteOf("leverSwitchImg")));
        Click("AcceleratorButton");

        // Turning the wheel slides the view, off the road the grass rustles, and turning back brings it home.
        Steer(30, 100);
        Assert.InRange(camera.position.x, -61f, -59f);
        Assert.True(Src("grassSource").isPlaying && Find<WheelControl>().transform.eulerAngles.z < 0.1f);
        Steer(-30, 100);
        Assert.InRange(camera.position.x, -0.1f, 0.1f);
        Assert.False(Src("grassSource").isPlaying);

        // One signal blinks at a time: left, right, left again, the hazard lights, and none when pressed again.
        string Lamps(System.Action press) { press(); return (Blinks("leftLight") ? "L" : "") + (Blinks("rightLight") ? "R" : ""); }
        Assert.Equal(new[] { "L", "R", "L", "LR", "" }, new[] { "TurnLeftButton", "TurnRightButton", "TurnLeftButton", "AlertButton", "AlertButton" }.Select(b => Lamps(() => Click(b))));
        Assert.False(Src("bLinkSource").isPlaying);

        // Water and wipers start at the first press and stop at the next; the horn, and the radio stations.
        Click("WaterButton");
        RunFor(0.3f);
        Assert.True(Car.Get<ParticleSystem>("waterParticle").isPlaying && Src("waterSource").isPlaying && Car.Get<GameObject>("leftWiper").transform.eulerAngles.z != 0);
        Click("WaterButton");
        Assert.False(Car.Get<ParticleSystem>("waterParticle").isPlaying);
        Click("HornButton");
        Assert.Equal("_hornSound", Src("hornScource").OneShots.Single().name);
        var radio = Src("musicSource");
        Assert.Equal(new[] { "music1", "music2", "music3", "off" }, Enumerable.Range(0, 4).Select(_ => { Click("MusicButton"); return radio.isPlaying ? radio.clip.name : "off"; }));

        // The key stops everything; the gauge keeps its level for the next start, and the signals work again.
        var gas = Img("gasImg").fillAmount;
        Click("TurnLeftButton");
        Click("KeyButton");
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.off, false, true, 5), (Car.indicator, street.TurnOn || Blinks("leftLight"), Src("skySource").isPlaying, Mathf.RoundToInt(Img("gasImg").fillAmount * 100)));
        Click("KeyButton");
        Click("TurnLeftButton");
        Assert.True(Blinks("leftLight"));
        Assert.InRange(Img("gasImg").fillAmount, gas - 0.02f, gas);

        // The pedal's icon hides while it is held; the roadside trees come closer.
        var (pedal, icon) = (GameObject.Find("AcceleratorButton"), GameObject.Find("AcceleratorIcon").GetComponent<Image>());
        ExecuteEvents.Execute(pedal, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Assert.False(icon.enabled);
        ExecuteEvents.Execute(pedal, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        Assert.True(icon.enabled);
        Assert.All(Object.FindObjectsOfType<TreeMovement>(), t => Assert.True(t.transform.localScale.x > 0.75f && t.transform.position.y < 1));
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void TheKeyTurnedOffInTurboLeavesTheEngineOffAndSilent()
    {
        Load("SteeringWheelGame");
        Click("KeyButton");
        RunFor(0.6f);
        Click("AcceleratorButton");
        Click("TurboLever");
        RunFor(0.2f);
        Click("KeyButton");
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.off, false, Audio.engineOffSound), (Car.indicator, Audio.GetComponent<AudioSource>().isPlaying, Src("carEffectsSource").OneShots.Last()));
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void GasRunsOutOnTheRoadUntilAGasCanAndRampsAndStudsShakeTheCar()
    {
        Load("SteeringWheelGame");
        var gauge = Img("gasImg");
        Click("KeyButton");
        RunFor(0.6f);
        Click("AcceleratorButton");
        Click("TurboLever");
        TestApp.RunUntil(() => Car.indicator == CarManager.Speed.turbo, 10);

        // Turbo burns the tank; under 0.3 the car slows to the lowest speed, and then neither pedal nor lever goes faster.
        TestApp.RunUntil(() => Car.indicator == CarManager.Speed.min, 400);
        Assert.InRange(gauge.fillAmount, 0.27f, 0.3f);
        Click("AcceleratorButton");
        Click("TurboLever");
        RunFor(0.3f);
        Assert.Equal(CarManager.Speed.min, Car.indicator);
        Assert.True(Img("gasFBImg").color.a > 0.3f);

        // Down the road a gas can refills the tank so the car speeds up again, until the gauge falls under 0.3 again;
        // a ramp throws the view up, road studs shake the car back to the lowest speed.
        UnityEngine.Random.InitState(8);  // a road with studs, a gas can, then a ramp
        var effects = Src("carEffectsSource").OneShots;
        var met = new HashSet<AudioClip>();
        while (met.Count < 4)
        {
            var heard = effects.Count;
            TestApp.RunUntil(() => effects.Count > heard, 5000);
            var (gas, clip) = (gauge.fillAmount, effects[heard]);
            met.Add(clip);
            if (clip == Audio.plim)
            {
                RunFor(0.6f);
                Assert.InRange(gauge.fillAmount, gas + 0.4f, gas + 0.5f);
                Click("AcceleratorButton");
                Assert.Equal(CarManager.Speed.medium, Car.indicator);
            }
            else if (clip == Audio.CarEngineAccelerateSound)
                Assert.True(Car.indicator == CarManager.Speed.min && gas < 0.3f);
            else if (clip == Audio.rampSound)
            {
                RunFor(1);
                Assert.True(Camera.main.transform.position.y > 1);
            }
            else
            {
                Assert.Equal((Audio.MetalRattlingSound, CarManager.Speed.min), (clip, Car.indicator));
                Click("AcceleratorButton");
            }
        }
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void TheGearStickRunsTheSceneryAndTheLeversAnswer()
    {
        Load("CarGame");
        var stick = Find<StickControl>();
        var (stuff, sign) = (stick.stuff1.transform, Find<StreetmarkSpawn>().transform);
        Assert.Equal(stick.p1.position, stuff.position);

        // The gear stick sets the car running: roadside things and signs pass by and grow, until it is tapped again.
        stick.GetComponent<TapGesture>().Tap();
        RunFor(1.5f);
        Assert.True(stick.GetComponentInParent<Animator>().GetBool("isRunning") && stick.speeder.GetComponent<Animator>().GetBool("isRunning"));
        Assert.True(stick.GetComponent<SpriteRenderer>().sprite.name == "stickD" && stuff.position.x < -2 && stuff.localScale.x > 1.5f && sign.localScale.x > 0.75f);
        stick.GetComponent<TapGesture>().Tap();
        var (at, signAt) = (stuff.position, sign.position);
        RunFor(1);
        Assert.True(stuff.position == at && sign.position == signAt && stick.GetComponent<SpriteRenderer>().sprite.name == "stickN");

        // The indicator lever steps left, centre, right, centre and snaps to a side when dragged; the wiper lever toggles.
        var indicator = Find<TurnIndicatorControl>();
        var angles = Enumerable.Range(0, 4).Select(_ => { indicator.GetComponent<TapGesture>().Tap(); RunFor(0.3f); return Mathf.Round(indicator.transform.eulerAngles.z); });
        Assert.Equal(new[] { 330f, 0, 30, 0 }, angles);
        indicator.GetComponent<PinnedTransformGesture>().Rotate(-50);
        RunFor(0.3f);
        Assert.Equal(330f, Mathf.Round(indicator.transform.eulerAngles.z));
        var (wiper, lever) = (GameObject.Find("Wiper").GetComponent<Animator>(), Find<WindShieldWiperControl>().GetComponent<TapGesture>());
        lever.Tap();
        Assert.True(wiper.GetBool("isWipping"));
        lever.Tap();
        Assert.False(wiper.GetBool("isWipping"));

        // Tilting the device turns the wheel; the tree comes closer.
        Input.acceleration = new Vector3(2, 0, 0);
        var (tilt, tree) = (Find<SteerwheelControl>().transform, Find<TreeControl>().transform);
        var before = tilt.rotation;
        Run(10);
        Assert.Equal(20f, Quaternion.Angle(before, tilt.rotation), 1);
        Assert.True(tree.position.y < -1 && tree.localScale.x > 1.2f);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void ScrollingRideSeatLoopButtonPressToggleAndTouchFilterAnswer()
    {
        EngineHost.Build(() =>
        {
            Boot.BuildCamera();
            new GameObject("Road", typeof(Image)).AddComponent<TextureOffsetScript>().ScrollSpeed = 0.1f;
            Shell.Child(new GameObject("Ride").transform, "Seat").AddComponent<PlatformFacing>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Loop", typeof(Image)).AddComponent<SimpleSpriteSwitcher>().Set("isALoopingButton", true).targetSprite = Shell.Sprite("looping");
            new GameObject("Lights", typeof(ExtensionsToggle)).AddComponent<PressButton>();
            new GameObject("TouchFilter").AddComponent<TouchFilter>();
        });
        Run(10);
        Assert.Equal(Time.time * 0.1f, Find<TextureOffsetScript>().GetComponent<Image>().material.mainTextureOffset.y, 2);
        GameObject.Find("Ride").transform.Rotate(0, 0, 45);
        Step();
        Assert.Equal(Quaternion.identity, Find<PlatformFacing>().transform.rotation);

        // The loop button switches, a press flips a toggle, touches over the UI are cancelled.
        Find<SimpleSpriteSwitcher>().SpriteSwitch();
        Assert.Equal("looping", GameObject.Find("Loop").GetComponent<Image>().sprite.name);
        var lights = Find<PressButton>();
        lights.Possible();
        Step();
        Assert.True(lights.GetComponent<ExtensionsToggle>().IsOn && !lights.GetComponent<ExtensionsToggle>().enabled);
        var touches = (TouchManager)TouchManager.Instance;
        EventSystem.current.pointersOverGameObject.Add(-1);
        touches.BeginTouch(7, Vector2.zero);
        EventSystem.current.pointersOverGameObject.Clear();
        touches.BeginTouch(8, Vector2.zero);
        Assert.True(touches.CancelledTouches.Contains(7) && !touches.CancelledTouches.Contains(8));
        touches.CancelledTouches.Clear();
        Object.Destroy(Find<TouchFilter>());
        Step();
        Assert.Empty(Exceptions);
    }
}
