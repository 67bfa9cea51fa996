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

    /// <summary>Dashboard, wheel and car body ride with the camera over three road tiles, each with a ramp, a gas can and studs.</summary>
    static void Build()
    {
        var camera = Camera.main.transform;
        var body = Obj("CarBody", new Vector3(0, 0, 1), camera, typeof(CarCollision));
        body.AddComponent<BoxCollider2D>().Box(4, 20).isTrigger = true;
        body.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var street = Add<StreetAnimation>("Street");
        var tiles = Enumerable.Range(0, 3).Select(i => Obj("Tile" + i, street.transform)).ToList();
        foreach (var tile in tiles)
        {
            var obstacles = new[] { "Ramp", "Gas", "RoadStuds" }.Select(tag => Obj(tag, tile.transform)).ToList();
            obstacles.ForEach(o => { o.tag = o.name; o.AddComponent<BoxCollider2D>().Box(2, 2); o.SetActive(false); });
            tile.AddComponent<StreetScript>().Set("_obstacles", obstacles);
        }
        street.Set("streets", tiles.Select(t => t.transform).ToList());
        Add<SteerwheelAudioManager>("CarAudio", null, typeof(AudioSource)).Wire();
        var wheel = Obj("SteeringWheel", new Vector3(0, -3, 0), camera);
        wheel.AddComponent<BoxCollider2D>().Box(3, 3);
        var wheelControl = wheel.AddComponent<WheelControl>().Set("mainCamera", camera).Wire();
        Add<CarManager>("Dashboard").Set("_streetScript", street).Set("wheelControlScript", wheelControl).Set("carTransform", body.transform)
            .Wire().Get<Image>("gasFBImg").color = Color.clear;
    }

    static CarManager Car => CarManager.gameManager;
    static SteerwheelAudioManager Audio => SteerwheelAudioManager.carAudioManager;
    static Image Img(string field) => Car.Get<Image>(field);
    static AudioSource Src(string field) => Audio.Get<AudioSource>(field);
    static string SpriteOf(string image) => Img(image).sprite.name;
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
        Load("SteeringWheel", Build);
        var (camera, street) = (Camera.main.transform, Find<StreetAnimation>());
        RunFor(0.6f);
        Car.Acelerate();
        Assert.Equal((false, Color.gray), (street.TurnOn, Img("brakeImg").color));

        // Ignition lights the dashboard, fills the gauge and starts the engine; a standing car does not steer.
        Car.Key();
        RunFor(0.6f);
        Assert.Equal(("keyOnSprite", Color.white, 1f), (SpriteOf("keyImg"), Img("brakeImg").color, Img("gasImg").fillAmount));
        Assert.Contains(Audio.IgnitionSound, Src("carEffectsSource").OneShots);
        Steer(30, 20);
        Assert.Equal(0f, camera.position.x);

        // The pedal runs the road up the speeds, turbo pushes the lever, the brake takes it back; the gear lever ping-pongs.
        Car.Acelerate();
        Assert.True(street.TurnOn && !Src("skySource").isPlaying);
        Car.Acelerate();
        Car.Acelerate();
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.max, 1.9f), (Car.indicator, Audio.GetComponent<AudioSource>().pitch));
        Assert.InRange(Img("velocimeterImg").fillAmount, 0.72f, 0.82f);
        Car.Turbo();
        RunFor(0.2f);
        Assert.Equal((CarManager.Speed.turbo, "lever3Sprite"), (Car.indicator, SpriteOf("leverSwitchImg")));
        Car.Break();
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.min, "lever1Sprite"), (Car.indicator, SpriteOf("leverSwitchImg")));
        Car.Acelerate();
        Assert.Equal("12321", string.Concat(Enumerable.Range(0, 5).Select(_ => { Car.SwitchLever(); return SpriteOf("leverSwitchImg")[5]; })));

        // Turning the wheel slides the view, off the road the grass rustles, and turning back brings it home.
        Steer(30, 100);
        Assert.InRange(camera.position.x, -61f, -59f);
        Assert.True(Src("grassSource").isPlaying && Find<WheelControl>().transform.eulerAngles.z < 0.1f);
        Steer(-30, 100);
        Assert.InRange(camera.position.x, -0.1f, 0.1f);
        Assert.False(Src("grassSource").isPlaying);

        // One signal blinks at a time: left, right, left again, the hazard lights, and none when pressed again.
        string Lamps(System.Action press) { press(); return (Blinks("leftLight") ? "L" : "") + (Blinks("rightLight") ? "R" : ""); }
        Assert.Equal(new[] { "L", "R", "L", "LR", "" }, new System.Action[] { Car.TurnLeftSignal, Car.TurnRightSignal, Car.TurnLeftSignal, Car.AlertSignal, Car.AlertSignal }.Select(Lamps));
        Assert.False(Src("bLinkSource").isPlaying);

        // Water and wipers start at the first press and stop at the next; the horn, and the radio stations.
        Car.WaterSplash();
        RunFor(0.3f);
        Assert.True(Car.Get<ParticleSystem>("waterParticle").isPlaying && Src("waterSource").isPlaying && Car.Get<GameObject>("leftWiper").transform.eulerAngles.z != 0);
        Car.WaterSplash();
        Assert.False(Car.Get<ParticleSystem>("waterParticle").isPlaying);
        Audio.PlayHornSound();
        Assert.Equal("_hornSound", Src("hornScource").OneShots.Single().name);
        var radio = Src("musicSource");
        Assert.Equal(new[] { "music1", "music2", "music3", "off" }, Enumerable.Range(0, 4).Select(_ => { Audio.ChangeMusic(); return radio.isPlaying ? radio.clip.name : "off"; }));

        // The key stops everything; the gauge keeps its level for the next start, and the signals work again.
        var gas = Img("gasImg").fillAmount;
        Car.TurnLeftSignal();
        Car.Key();
        RunFor(0.6f);
        Assert.Equal((CarManager.Speed.off, false, true, 5), (Car.indicator, street.TurnOn || Blinks("leftLight"), Src("skySource").isPlaying, Mathf.RoundToInt(Img("gasImg").fillAmount * 100)));
        Car.Key();
        Car.TurnLeftSignal();
        Assert.True(Blinks("leftLight"));
        Assert.InRange(Img("gasImg").fillAmount, gas - 0.02f, gas);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void GasRunsOutOnTheRoadUntilAGasCanAndRampsAndStudsShakeTheCar()
    {
        Load("SteeringWheel", Build);
        var gauge = Img("gasImg");
        Car.Key();
        RunFor(0.6f);
        Car.Acelerate();
        Car.Turbo();
        TestApp.RunUntil(() => Car.indicator == CarManager.Speed.turbo, 10);

        // Turbo burns the tank down to 0.2 and falls back to the lowest speed; then neither pedal nor lever goes faster.
        TestApp.RunUntil(() => Car.indicator == CarManager.Speed.min, 400);
        Assert.InRange(gauge.fillAmount, 0.15f, 0.2f);
        Car.Acelerate();
        Car.Turbo();
        RunFor(0.3f);
        Assert.Equal(CarManager.Speed.min, Car.indicator);
        Assert.True(Img("gasFBImg").color.a > 0.3f);

        // Down the road a gas can refills the tank so the car speeds up again, a ramp throws the view up,
        // road studs shake the car back to the lowest speed.
        var effects = Src("carEffectsSource").OneShots;
        var met = new HashSet<AudioClip>();
        while (met.Count < 3)
        {
            var heard = effects.Count;
            TestApp.RunUntil(() => effects.Count > heard, 5000);
            var (gas, clip) = (gauge.fillAmount, effects[heard]);
            met.Add(clip);
            if (clip == Audio.plim)
            {
                RunFor(0.6f);
                Assert.InRange(gauge.fillAmount, gas + 0.4f, gas + 0.5f);
                Car.Acelerate();
                Assert.Equal(CarManager.Speed.medium, Car.indicator);
            }
            else if (clip == Audio.rampSound)
            {
                RunFor(1);
                Assert.True(Camera.main.transform.position.y > 1);
            }
            else
            {
                Assert.Equal((Audio.MetalRattlingSound, CarManager.Speed.min), (clip, Car.indicator));
                Car.Acelerate();
            }
        }
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void TheGearStickRunsTheSceneryAndTheLeversAndButtonsAnswer()
    {
        Load("CarGame", () =>
        {
            var sign = Obj("Sign").AddComponent<StreetmarkSpawn>().Set("startPos", Obj("SignStart").transform).Set("endPos", Obj("SignEnd", new Vector3(6, -4, 0), null).transform);
            var stick = Obj("Stick", Obj("Car", null, typeof(Animator)).transform, typeof(AudioSource), typeof(SpriteRenderer), typeof(TapGesture)).AddComponent<StickControl>().Wire();
            (stick.stuff1, stick.stuff2, stick.streetController) = (Obj("Stuff1", null, typeof(SpriteRenderer)), Obj("Stuff2", null, typeof(SpriteRenderer)), sign);
            (stick.speeder, stick.accelerometer) = (Obj("Speeder", null, typeof(Animator)), Obj("Meter", null, typeof(Animator)));
            stick.p2.position = new Vector3(-6, -4, 0);
            stick.stuff = new List<Sprite> { Sprite("tree"), Sprite("house") };
            Obj("Indicator", null, typeof(TapGesture), typeof(PinnedTransformGesture)).AddComponent<TurnIndicatorControl>();
            Obj("WiperLever", null, typeof(TapGesture)).AddComponent<WindShieldWiperControl>().Set("wiper", Obj("Wiper", null, typeof(Animator)));
            Add<CarControl>("Pedals", null, typeof(TapGesture), typeof(PressGesture), typeof(ReleaseGesture));
            Add<SteerwheelControl>("Tilt");
            var tree = Add<TreeControl>("Tree");
            (tree.startPoint, tree.finalPoint) = (Obj("TreeStart").transform, Obj("TreeEnd", new Vector3(0, -10, 0), null).transform);
            Add<TextureOffsetScript>("Road", null, typeof(Image)).ScrollSpeed = 0.1f;
            Add<PlatformFacing>("Seat", Obj("Ride").transform);
            Obj("Roadside", null, typeof(SpriteRenderer)).AddComponent<TreeMovement>().Set("_startPos", Obj("From").transform)
                .Set("_endPos", Obj("To", new Vector3(3, 0, 0), null).transform).Set("_treeSprite", new List<Sprite> { Sprite("pine"), Sprite("oak") });
            Add<EventSystem>("EventSystem");
            Add<ImageComponentDisable>("Accelerator", null, typeof(Image)).Set("_icon", Image("Icon").gameObject);
            Add<SimpleSpriteSwitcher>("Loop", null, typeof(Image)).Set("isALoopingButton", true).targetSprite = Sprite("looping");
            Obj("Lights", null, typeof(ExtensionsToggle)).AddComponent<PressButton>();
            Add<TouchFilter>("TouchFilter");
        });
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

        // Tilting the device turns the wheel; trees come closer; the road scrolls; a ride seat stays upright.
        Input.acceleration = new Vector3(2, 0, 0);
        var (tilt, tree) = (Find<SteerwheelControl>().transform, Find<TreeControl>().transform);
        var before = tilt.rotation;
        Run(10);
        Assert.Equal(20f, Quaternion.Angle(before, tilt.rotation), 1);
        Assert.True(tree.position.y < -1 && tree.localScale.x > 1.2f);
        Assert.Equal(Time.time * 0.1f, Find<TextureOffsetScript>().GetComponent<Image>().material.mainTextureOffset.y, 2);
        GameObject.Find("Ride").transform.Rotate(0, 0, 45);
        Step();
        Assert.Equal(Quaternion.identity, Find<PlatformFacing>().transform.rotation);
        Assert.True(Find<TreeMovement>().transform.position.x > 0 && Find<TreeMovement>().transform.localScale.x > 0.75f);

        // The pedal icon hides while pressed, the loop button switches, a press flips a toggle, touches over the UI are cancelled.
        var (pedal, icon) = (GameObject.Find("Accelerator"), GameObject.Find("Icon").GetComponent<Image>());
        ExecuteEvents.Execute(pedal, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        Assert.False(icon.enabled);
        ExecuteEvents.Execute(pedal, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        Assert.True(icon.enabled);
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
