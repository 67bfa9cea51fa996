/*
 * Two tests drive carousel scenes with simulated gestures, mouse input and engine frames. The
 * first boots the shell, opens the Games screen, checks that the carousel frames match the shell's
 * game list, spins the Spinner by dragging, and taps frames to open a game through the loading
 * panel. The second loads the balloon clicker carousel, turns it with its Right button and a mouse
 * swipe, pumps balloons until one bursts, and checks the warning button's colour timing. Each test
 * begins from a reset TestApp.
 */
using System.Linq;
using LansaTo.Example;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class CarouselTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test and
        /// clears state left by an earlier one.
        /// </summary>
        public CarouselTests() => TestApp.Reset();

        [Fact]
        public void TheCarouselSpinsAndATappedFrameOpensItsGame()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => GameObject.Find("GamesButton").GetComponent<TapGesture>().Tap(), "Games");
            var frames = Object.FindObjectsOfType<CarouselFrameController>();
            // Both sides are sorted, so only the set of names is compared and the order of frames
            // on the carousel does not matter.
            Assert.Equal(Shell.Games.OrderBy(g => g), frames.Select(f => f.myFrame.frameName).OrderBy(g => g));
            Assert.All(frames, f => Assert.Equal(f.myFrame.frameName.ToLower(), f.GetComponent<SpriteRenderer>().sprite.name));

            var spinner = GameObject.Find("Spinner").transform;
            var drag = GameObject.Find("Carousel").GetComponent<TransformGesture>();
            drag.BeginDrag(new Vector2(500, 300));
            var yaw = spinner.eulerAngles.y;
            EngineHost.Run(10);
            // Starting a drag without moving, then running ten frames, must leave the yaw
            // unchanged to three decimals.
            Assert.Equal(yaw, spinner.eulerAngles.y, 3);
            drag.DragTo(new Vector2(600, 300));
            // A 100-pixel move to the right sets the yaw to (yaw + 350) mod 360, which is 10
            // degrees back; a yaw of 20 becomes 10.
            Assert.Equal((yaw + 350) % 360, spinner.eulerAngles.y, 2);
            drag.EndDrag();
            EngineHost.Run(10);
            // After release, further frames move the spinner away from the angle where the drag
            // left it.
            Assert.NotEqual((yaw + 350) % 360, spinner.eulerAngles.y, 2);

            var balloon = frames.Single(f => f.myFrame.frameName == "BalloonGame").GetComponent<TapGesture>();
            balloon.Tap();
            Assert.True(NotificationPanelController.Instance.LoadingPanelIsOpen);
            Assert.True(ShellApp.Played(ShellApp.Sfx, "frame_click"));
            frames.Single(f => f.myFrame.frameName == "MemoryGame").GetComponent<TapGesture>().Tap();
            // The MemoryGame frame is tapped while BalloonGame is still loading, and exactly one
            // frame_click must have been played.
            Assert.Single(ShellApp.Sfx.OneShots, c => c.name == "frame_click");
            // The first tap decides the scene: BalloonGame opens, not MemoryGame.
            TestApp.RunUntil(() => TestApp.ActiveScene == "BalloonGame");
            Assert.True(SceneNavigation.Instance.SceneParameters["no-scripts"]);
            EngineHost.Step();
            Assert.False(NotificationPanelController.Instance.LoadingPanelIsOpen);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheBalloonCarouselTurnsByItsButtonsAndSwipesAndThePumpBurstsTheBalloonInFront()
        {
            Kit.Load("ClickerCarouselGame");
            var (controller, air, warning) = (TestApp.Find<ClickerCarouselController>(), TestApp.Find<AirPumpControl>(), TestApp.Find<WarningButton>());
            var (carousel, right, pump) = (GameObject.Find("BalloonCarousel").transform, GameObject.Find("Right"), GameObject.Find("PumpButton").GetComponent<TapGesture>());
            // All taps of one call fall in the same frame, because the single Step comes after the
            // loop.
            void Pump(int times) { for (int i = 0; i < times; i++) pump.Tap(); EngineHost.Step(); }

            // The first balloon takes a pump; the right button turns to the second (the buttons hide while it turns), and pumps fatten that one.
            Pump(1);
            right.GetComponent<TapGesture>().Tap();
            // The turn buttons hide as soon as a turn starts and reappear once it ends, about 1.1
            // seconds later.
            Assert.False(right.activeSelf);
            EngineHost.RunFor(1.1f);
            Assert.Equal((true, 1), (right.activeSelf, controller.BalloonIndex));
            // After one turn to the right, the balloon index is 1 and the carousel's yaw is 270
            // degrees.
            Assert.Equal(270f, carousel.eulerAngles.y, 1);
            Pump(4);
            Assert.Equal("fat_1", controller.BalloonContainer[1].GetComponent<SpriteRenderer>().sprite.name);

            // A swipe to the left turns back to the first and repaints the balloon behind; pumped fast the first bursts, once, and the pump stops.
            Input.SetMouse(new Vector3(800, 300), true);
            EngineHost.Step();
            Input.SetMouse(new Vector3(500, 300), false);
            EngineHost.Step();
            Input.SetMouse(new Vector3(500, 300), true);  // a finger put down while it turns and lifted after: the next tap does not turn it
            EngineHost.RunFor(1.1f);
            Input.SetMouse(new Vector3(500, 300), false);
            EngineHost.Step();
            Input.SetMouse(new Vector3(800, 300), true);
            EngineHost.Step();
            // The button is active again here, yet this tap must leave the carousel at 0 degrees,
            // because the earlier finger was lifted during the turn.
            Assert.True(right.activeSelf);
            Input.SetMouse(new Vector3(800, 300), false);
            EngineHost.Step();
            Assert.Equal(0f, carousel.eulerAngles.y, 1);
            // Turning back also repaints the balloon at container index 3 with the normal_5
            // sprite.
            Assert.Equal((0, "normal_5"), (controller.BalloonIndex, controller.BalloonContainer[3].normalBalloon.name));
            Pump(7);
            pump.Tap();
            Assert.True(!controller.BalloonContainer[0].gameObject.activeSelf && air.BalloonExploded && air.puff.isPlaying);
            // OnExploded has exactly one subscriber after the burst.
            Assert.Single(controller.BalloonContainer[0].OnExploded.GetInvocationList());
            Assert.Equal(0.8f, controller.BalloonContainer[0].transform.localScale.x, 3);

            warning.GetComponent<TapGesture>().Tap();
            // A tap turns the warning gray, and it is yellow again after 1.1 seconds.
            Assert.Equal(Color.gray, warning.GetComponent<SpriteRenderer>().color);
            EngineHost.RunFor(1.1f);
            Assert.Equal(Color.yellow, warning.GetComponent<SpriteRenderer>().color);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
