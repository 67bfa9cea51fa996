using System.Collections.Generic;
using System.Linq;
using LansaTo.Example;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class CarouselTests
    {
        public CarouselTests() => TestApp.Reset();

        [Fact]
        public void TheCarouselSpinsAndATappedFrameOpensItsGame()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => GameObject.Find("GamesButton").GetComponent<TapGesture>().Tap(), "Games");
            var frames = Object.FindObjectsOfType<CarouselFrameController>();
            Assert.Equal(Shell.Games.OrderBy(g => g), frames.Select(f => f.myFrame.frameName).OrderBy(g => g));
            Assert.All(frames, f => Assert.Equal(f.myFrame.frameName.ToLower(), f.GetComponent<SpriteRenderer>().sprite.name));

            var spinner = GameObject.Find("Spinner").transform;
            var drag = GameObject.Find("Carousel").GetComponent<TransformGesture>();
            drag.BeginDrag(new Vector2(500, 300));
            var yaw = spinner.eulerAngles.y;
            EngineHost.Run(10);
            Assert.Equal(yaw, spinner.eulerAngles.y, 3);
            drag.DragTo(new Vector2(600, 300));
            Assert.Equal((yaw + 350) % 360, spinner.eulerAngles.y, 2);
            drag.EndDrag();
            EngineHost.Run(10);
            Assert.NotEqual((yaw + 350) % 360, spinner.eulerAngles.y, 2);

            var balloon = frames.Single(f => f.myFrame.frameName == "BalloonGame").GetComponent<TapGesture>();
            balloon.Tap();
            Assert.True(NotificationPanelController.Instance.LoadingPanelIsOpen);
            Assert.True(ShellApp.Played(ShellApp.Sfx, "frame_click"));
            frames.Single(f => f.myFrame.frameName == "MemoryGame").GetComponent<TapGesture>().Tap();
            Assert.Single(ShellApp.Sfx.OneShots, c => c.name == "frame_click");
            TestApp.RunUntil(() => TestApp.ActiveScene == "BalloonGame");
            Assert.True(SceneNavigation.Instance.SceneParameters["no-scripts"]);
            EngineHost.Step();
            Assert.False(NotificationPanelController.Instance.LoadingPanelIsOpen);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheBalloonCarouselTurnsByItsButtonsAndBySwipes()
        {
            ClickerCarouselController controller = null;
            NavigationButton right = null;
            WarningButton warning = null;
            EngineHost.Build(() =>
            {
                var carousel = new GameObject("BalloonCarousel").transform;
                for (int i = 0; i < 4; i++)
                    Shell.Child(Shell.Child(carousel, "Slot_" + i).transform, "Balloon", typeof(SpriteRenderer)).AddComponent<NewBalloonController>();
                var buttons = new GameObject("Buttons").transform;
                var pump = new GameObject("Pump", typeof(AudioSource)).AddComponent<AirPumpControl>();
                controller = new GameObject("Controller").AddComponent<ClickerCarouselController>()
                    .Set("_carousel", carousel).Set("_btnContainer", buttons).Set("airpump", pump)
                    .Set("BalloonContainer", new List<NewBalloonController>())
                    .Set("NormalSprites", Enumerable.Range(0, 6).Select(i => Shell.Sprite("normal_" + i)).ToList())
                    .Set("FatSprites", Enumerable.Range(0, 6).Select(i => Shell.Sprite("fat_" + i)).ToList());
                pump.controller = controller;
                right = Shell.Child(buttons, "Right", typeof(SpriteRenderer), typeof(TapGesture), typeof(PressGesture), typeof(ReleaseGesture))
                    .AddComponent<NavigationButton>().Set("_controller", controller);
                right.myType = NavigationButton.Type.Right;
                warning = new GameObject("Hazard", typeof(SpriteRenderer), typeof(TapGesture)).AddComponent<WarningButton>();
                warning.ligado = Color.yellow;
                warning.desligado = Color.gray;
            });
            EngineHost.Step();
            var carouselTransform = GameObject.Find("BalloonCarousel").transform;

            right.GetComponent<TapGesture>().Tap();
            Assert.False(right.gameObject.activeSelf);
            EngineHost.RunFor(1.1f);
            Assert.True(right.gameObject.activeSelf);
            Assert.Equal(270f, carouselTransform.eulerAngles.y, 1);
            Assert.Equal(1, controller.BalloonIndex);
            Assert.Equal("normal_3", controller.BalloonContainer[3].normalBalloon.name);

            Input.SetMouse(new Vector3(800, 300), true);
            EngineHost.Step();
            Input.SetMouse(new Vector3(500, 300), false);
            EngineHost.Step();
            EngineHost.RunFor(1.1f);
            Assert.Equal(0f, carouselTransform.eulerAngles.y, 1);
            Assert.Equal(0, controller.BalloonIndex);

            warning.GetComponent<TapGesture>().Tap();
            Assert.Equal(Color.gray, warning.GetComponent<SpriteRenderer>().color);
            EngineHost.RunFor(1.1f);
            Assert.Equal(Color.yellow, warning.GetComponent<SpriteRenderer>().color);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
