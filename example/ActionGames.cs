// The host's part for the tower, duck, shape, pie, cookie, balloon-pop, pump and car games: builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using System.Collections.Generic;
using System.Linq;
using LansaTo.BalloonGame;
using LansaTo.ClickerGame;
using LansaTo.SaveTheCookieGame;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LansaTo.Example.GameParts;

namespace LansaTo.Example
{
    public static class ActionGames
    {
        /// <summary>
        /// Ten scene names map to nine builders, each run when its scene loads. "BalloonGame" and
        /// "ClickerCarouselGame" use different builders even though both are balloon games.
        /// </summary>
        public static void RegisterScenes()
        {
            SceneManager.Register("TowerGame", BuildTower);
            SceneManager.Register("ShootTheDuckGame", BuildDucks);
            SceneManager.Register("ShapeGame", BuildShapes);
            SceneManager.Register("PieGame", BuildPies);
            SceneManager.Register("SaveTheCookieGame", BuildCookies);
            SceneManager.Register("BalloonGame", BuildBalloonPop);
            SceneManager.Register("ClickerGame", BuildPump);
            SceneManager.Register("ClickerCarouselGame", BuildBalloonCarousel);
            SceneManager.Register("SteeringWheelGame", BuildDashboard);
            SceneManager.Register("CarGame", BuildGearStick);
        }

        /// <summary>Where the water balloon rests in the duck game.</summary>
        public static readonly Vector3 WaterBalloonSpot = new Vector3(0, -4, 0);

        /// <summary>
        /// The size is local, so the object's scale stretches it. For example, a block's 2 × 0.66
        /// box becomes about 2 × 1.0 after its 1.52 y scale.
        /// </summary>
        static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }


        /// <summary>The result screen with its buttons: play again (the scene's own call, or the screen's reload of the
        /// scene) and back to the games carousel.</summary>
        static VictoryCanvasController Victory(UnityAction again = null)
        {
            var victory = GameParts.Victory();
            Button(victory, "AgainButton", again ?? victory.GetComponent<VictoryCanvasView>().ResetGameScene);
            // The go-to-games button uses ButtonGoToScene with sceneName set from the enum value 2
            // and needs no listener of its own.
            Obj("ToGamesButton", victory.transform, true, typeof(Image), typeof(Button)).AddComponent<ButtonGoToScene>().SetEnum("sceneName", 2);
            return victory;
        }

        static SpriteRenderer Slice(string name, Transform parent)
        {
            // Sliced drawing at 2 × 0.66 matches the block's collider, so each layer covers
            // exactly the box that collides.
            var slice = Add<SpriteRenderer>(name, parent);
            (slice.drawMode, slice.size) = (SpriteDrawMode.Sliced, new Vector2(2, 0.66f));
            return slice;
        }

        /// <summary>The hook swings above a base block on a narrow ground; the four other blocks wait on a shelf aside
        /// (the manager hangs them in turn, five in all).</summary>
        static void BuildTower()
        {
            Boot.BuildCamera();
            var manager = Add<TowerGameManager>("TowerGameManager");
            var hook = Obj("Hook", new Vector3(0, 4, 0), null).AddComponent<Hook_Script>();
            var anchor = Obj("Blocks").transform;
            var blocks = new List<Block_Script>();
            for (int i = 0; i < 5; i++)
            {
                // Blocks 0 to 3 sit on the shelf at x 8, 10.5, 13 and 15.5, all inside the shelf's
                // span of 7 to 17. Block 4 is the base at (0, −3.5). Its box, 0.66 × 1.52 ≈ 1.0
                // high, puts its bottom at about −4.0, right on the ground's top (−4.5 + 0.5).
                var block = Obj("Block" + i, i < 4 ? new Vector3(8 + 2.5f * i, -8, 0) : new Vector3(0, -3.5f, 0), anchor, typeof(Rigidbody2D));
                (block.tag, block.transform.localScale) = ("TowerGameBlock", new Vector3(1, 1.52f, 1));
                Box(block, 2, 0.66f);
                var shade = Slice("Shade", block.transform);
                Slice("Sprite", shade.transform);
                // Each block nests two sprites: Shade holds one and also ShadeFall, which holds
                // the second. BlockFall is a separate, inactive renderer.
                Slice("Sprite", Slice("ShadeFall", shade.transform).transform);
                Obj("BlockFall", block.transform, false, typeof(SpriteRenderer));
                // The list keeps build order, so the base block is the last element, index 4,
                // after the four shelf blocks.
                blocks.Add(block.AddComponent<Block_Script>().Set("_hookTransform", hook.transform).Set("_anchorBlockTransform", anchor).Set("_Manager", manager));
            }
            // The ground is 2 wide, the same as a block, so a block only stays up if it lands over
            // that narrow strip.
            Box(Obj("Ground", new Vector3(0, -4.5f, 0), null), 2, 1);
            Box(Obj("Shelf", new Vector3(12, -9, 0), null), 10, 1);
            var canvas = Obj("TowerCanvas", null, true, typeof(Canvas)).transform;
            // The manager gets the hook, the blocks and the text fields. The perfect label is
            // created inactive until something shows it.
            manager.Set("_scenery", Obj("Scenery").transform).Set("_gObjBackGround", Obj("Background", null, true, typeof(SpriteRenderer)))
                .Set("_gameText", Add<Text>("GameText", canvas)).Set("_hook", hook).Set("_blockList", blocks).Set("particleCenter", Particles("CenterParticles"))
                .Set("scoreTxt", Add<Text>("Score", canvas)).Set("perfectGObj", Obj("Perfect", canvas, false, typeof(Text)));
            Analytics();
            BackButton();
        }

        /// <summary>Twenty on the conveyor, in its spots from the right (level 5 queues them all; every third is a
        /// flower), the water balloon, the clock, the score and the tutorial.</summary>
        static void BuildDucks()
        {
            Boot.BuildCamera();
            Clock();
            Score();
            var row = Obj("Ducks", new Vector3(0, 2, 0), null).AddComponent<DuckContainer>();
            // The spots run from x 7.8 leftwards in steps of 2.25, ending at 7.8 − 2.25 × 19 =
            // −34.95, far off to the left. Indices 2, 5, 8, 11, 14 and 17 are flowers, six in all,
            // leaving fourteen ducks.
            for (int i = 0; i < 20; i++)
            {
                var flower = i % 3 == 2;
                var duck = Obj((flower ? "Flower" : "Duck") + i, new Vector3(7.8f - 2.25f * i, 2, 0), row.transform, typeof(SpriteRenderer), typeof(AudioSource));
                Box(duck, 1.5f, 1.5f);
                duck.GetComponent<SpriteRenderer>().sprite = Shell.Sprite(flower ? "flower" : "duck");
                // Set returns the DuckController, so myType is written on that same component
                // after the shot sprite.
                duck.AddComponent<DuckController>().Set("wasShotSprite", Shell.Sprite("duck_shot")).myType = flower ? DuckController.Type.Flower : DuckController.Type.Duck;
            }
            var balloon = Obj("WaterBalloon", WaterBalloonSpot, null, typeof(SpriteRenderer), typeof(AudioSource));
            balloon.AddComponent<CircleCollider2D>().isTrigger = true;
            // In 2D physics, trigger contacts need a Rigidbody2D on one of the two colliders.
            // Making it kinematic gives the balloon contacts without gravity pulling it off its
            // spot.
            balloon.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var water = balloon.AddComponent<WaterBalloonController>().Set("waterSplash", Particles("Water", balloon.transform)).Set("_ballonSplash", Particles("Splash"));
            var manager = Add<ShootTheDuckManager>("ShootTheDuckManager");
            // Play-again calls the manager's InitGame rather than reloading the scene. The victory
            // canvas is built before the manager's back button.
            manager.Set("duckContainers", new List<DuckContainer> { row }).Set("waterBalloons", new List<WaterBalloonController> { water })
                .Set("_victoryCanvas", Victory(manager.InitGame)).Set("backButton", BackButton().gameObject);
            // The tutorial receives the balloon and the duck row, and reports to the manager.
            Tutorial<ShootTheDuckGameTutorialController>(balloon, row.gameObject).controller = manager;
            Analytics();
        }

        /// <summary>Eight shapes on the conveyor, a pool of two dragged copies, the five bins below and the tutorial.</summary>
        static void BuildShapes()
        {
            Boot.BuildCamera();
            var deposits = Add<ShapeDepositContainer>("Bins", null, typeof(AudioSource));
            var types = new[] { ShapeDepositController.Type.Circle, ShapeDepositController.Type.Cross, ShapeDepositController.Type.Square, ShapeDepositController.Type.Star, ShapeDepositController.Type.Triangle };
            // The bins stand at x −6, −3, 0, 3 and 6. Each one's myId is its index in types, so id
            // 3, for example, is the Star bin at x 3.
            for (int id = 0; id < 5; id++)
            {
                var bin = Obj("Bin" + types[id], new Vector3(-6 + 3 * id, -2.5f, 0), deposits.transform, typeof(SpriteRenderer));
                bin.tag = "Deposit";
                // Bins are triggers so shapes can pass into them instead of bouncing off.
                Box(bin, 2, 1).isTrigger = true;
                Particles("Match", bin.transform);
                var slider = Add<Slider>("Progress", bin.transform);
                Add<Image>("Fill", slider.transform);
                var deposit = bin.AddComponent<ShapeDepositController>();
                (deposit.myType, deposit.myId) = (types[id], id);
            }
            var conveyor = Add<ShapeContainer>("Conveyor");
            var pool = new List<GameObject>();
            // Exactly two dragged copies exist. They are triggers on kinematic bodies for the same
            // contact reason as the duck game's balloon, and they reach the conveyor as
            // tempShapeList.
            for (int i = 0; i < 2; i++)
            {
                var copy = Obj("DraggedShape", null, true, typeof(SpriteRenderer), typeof(AudioSource));
                copy.AddComponent<BoxCollider2D>().isTrigger = true;
                copy.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                var extra = copy.AddComponent<ExtraShapeController>();
                (extra.happyFace, extra.sadFace) = (Add<SpriteRenderer>("Happy", copy.transform), Add<SpriteRenderer>("Sad", copy.transform));
                (extra.fallSound, extra.goInsideSound) = (Shell.Clip("shape_fall"), Shell.Clip("shape_in"));
                pool.Add(copy);
            }
            conveyor.Set("tempShapeList", pool);
            // The five shape sprites, shape0 to shape4, are one shared list. Every ShapeController
            // below gets that same list, while each gets its own newly built happy list.
            var sprites = Enumerable.Range(0, 5).Select(n => Shell.Sprite("shape" + n)).ToList();
            for (int i = 0; i < 8; i++)
            {
                var slot = Obj("Slot" + i, conveyor.transform);
                // Each of the eight slots holds one shape at the same local offset, so the slots
                // alone decide where shapes stand.
                var shape = Obj("Shape", new Vector3(-3.7f, -0.33f, 0.6f), slot.transform, typeof(SpriteRenderer), typeof(AudioSource), typeof(BoxCollider2D), typeof(TapGesture));
                var controller = shape.AddComponent<ShapeController>().Set("happyFace", Add<SpriteRenderer>("Happy", shape.transform)).Set("sadFace", Add<SpriteRenderer>("Sad", shape.transform));
                (controller.deposit, controller.shapes, controller.happy) = (deposits, sprites, Enumerable.Range(0, 5).Select(n => Shell.Sprite("happy" + n)).ToList());
                (controller.sad, controller.rightSound) = (new List<Sprite> { Shell.Sprite("sad"), Shell.Sprite("sad_triangle") }, Shell.Clip("shape_pick"));
            }
            // The bins and the conveyor refer to each other. This back-link is set after both
            // exist.
            deposits.container = conveyor;
            var manager = Add<ShapeGameManager>("ShapeGameManager");
            manager.Set("shapeContainer", conveyor).Set("depositContainer", deposits)
                .Set("_victoryCanvas", Victory(manager.InitGame)).Set("buttonBack", BackButton().gameObject);
            Tutorial<ShapeGameTutorialController>(conveyor.gameObject, deposits.gameObject).controller = manager;
            Analytics();
        }

        /// <summary>The character walking between two spots, three pies coming to the table, the clock and the score.</summary>
        static void BuildPies()
        {
            Boot.BuildCamera();
            Clock();
            var score = Score();
            var character = Obj("Character", new Vector3(0, 2, 0), null, typeof(SpriteRenderer));
            character.tag = "Player";
            var face = character.AddComponent<CircleCollider2D>();
            face.radius = 1;
            // The character walks between x −0.5 and 0.5 at height 2. Its circle, radius 1, is the
            // collider every pie is handed as playerCol.
            character.AddComponent<PieFaceCharMovement>().Set("positions", new List<Vector2> { new Vector2(-0.5f, 2), new Vector2(0.5f, 2) });
            var handler = Add<PieHandler>("Pies");
            // The pies start at x −3.19, 1.31 and 5.81, 4.5 apart, at y −6. Each pie's spot keeps
            // its own x and sits at y −2.75.
            foreach (var x in new[] { -3.19f, 1.31f, 5.81f })
            {
                var pie = Obj("Pie", new Vector3(x, -6, 0), handler.transform, typeof(SpriteRenderer), typeof(AudioSource), typeof(CircleCollider2D));
                Particles("Splash", pie.transform);
                // All three pies share the one score canvas, which the manager also receives.
                var controller = pie.AddComponent<PieController>().Set("canvasScore", score).Set("playerCol", face);
                (controller.pieAnimSheet, controller.mySpot) = (Enumerable.Range(0, 5).Select(i => Shell.Sprite("pie" + i)).ToList(), new Vector2(x, -2.75f));
                handler.pies.Add(pie);
            }
            // Victory() with no argument, so play-again here reloads the scene through
            // ResetGameScene.
            var victory = Victory();
            Add<PieGameManager>("PieGameManager").Set("_victoryWindow", victory).Set("canvasVictory", victory.gameObject).Set("_buttonBack", BackButton().gameObject)
                .Set("canvasScore", score).Set("character", character.GetComponent<PieFaceCharMovement>());
            Analytics();
        }

        /// <summary>A plate of five cookies in the middle, five ants waiting at the edges, the wave banner, the score
        /// and the tutorial.</summary>
        static void BuildCookies()
        {
            Boot.BuildCamera();
            Score();
            var banner = Obj("WavePanel", null, true, typeof(Canvas));
            var wave = Obj("Wave", banner.transform);
            Add<Text>("Label", wave.transform);
            banner.AddComponent<WavePanel>().Set("waveObj", wave).Set("_waveObjFinalPosition", Obj("WaveEnd", banner.transform).transform)
                .Set("blackBGObj", Add<Image>("Dim", banner.transform).gameObject);

            var plate = Obj("Plate", Vector3.zero, null, typeof(CircleCollider2D));
            (plate.GetComponent<CircleCollider2D>().isTrigger, plate.GetComponent<CircleCollider2D>().radius) = (true, 1.2f);
            Particles("Confetti", plate.transform);
            // One crumbs effect is made for the whole plate and shared by all five cookies.
            var crumbs = Particles("Crumbs").gameObject.AddComponent<CookieParticle>();
            for (int i = 0; i < 5; i++)
            {
                var cookie = Obj("Cookie" + i, new Vector3(-0.8f + 0.4f * i, 0, 0), plate.transform, typeof(TapGesture), typeof(AudioSource));
                Add<SpriteRenderer>("Sprite", cookie.transform);
                cookie.AddComponent<SweetController>().Set("CookieParticle", crumbs);
            }
            var manager = Add<SaveTheCookieManager>("SaveTheCookieManager");
            manager.Set("_victoryWindow", Victory(manager.InitGame)).Set("_buttonBack", BackButton().gameObject);
            // The plate's CookieController must be assigned before the ant loop, because each ant
            // reads manager.CookieController as its _plate.
            manager.CookieController = plate.AddComponent<CookieController>();

            var feedback = Obj("PointsFeedB", null, false);
            Add<Text>("Points", feedback.transform);
            var ants = Obj("Ants");
            var antManager = ants.AddComponent<AntManager>().Set("_manager", manager).Set("_pointsFeedB", feedback);
            // Five ants wait at the edges: left, right, top, bottom and upper left.
            foreach (var spawn in new[] { new Vector3(-9.5f, 0, 0), new Vector3(9.5f, 1, 0), new Vector3(2, 6.5f, 0), new Vector3(-2, -6.5f, 0), new Vector3(-9.5f, 4, 0) })
            {
                var ant = Obj("Ant", spawn, ants.transform, typeof(TapGesture), typeof(AudioSource), typeof(BoxCollider2D));
                var body = ant.AddComponent<Rigidbody2D>();
                (body.gravityScale, body.mass) = (0, 0.05f);
                Particles("Blast", ant.transform);
                ant.AddComponent<AntController>().Set("_plate", manager.CookieController).Set("_controller", antManager)
                    .Set("_smashed", Shell.Clip("smash")).Set("_gotTheCookie", Shell.Clip("got_cookie"));
            }
            Tutorial<SaveTheCookieTutorialController>(plate, ants).Set("manager", manager);
            Analytics();
        }

        /// <summary>The balloon pop: the camera's intro ends by starting the game (an animation event), which shows the
        /// rows of balloons up the sky and the HUD; the camera then rises with the clock. The carousel opens it with
        /// "no-scripts", which MainSceneOverrideController reads.</summary>
        static void BuildBalloonPop()
        {
            var camera = Boot.BuildCamera().gameObject;
            Add<MainSceneOverrideController>("MainSceneOverride");
            var hud = Obj("Hud", null, false, typeof(Canvas));
            var clock = Obj("BalloonClock", hud.transform);
            var balloons = Obj("Balloons", null, false);
            // Five rows of six balloons: x runs from −5 to 5 in steps of 2, and y runs −6, 1, 8,
            // 15, 22, rising up the sky. The column picks the sprite, so every balloon in column
            // 3, for example, uses "balloon3".
            for (int row = 0; row < 5; row++)
                for (int i = 0; i < 6; i++)
                {
                    var balloon = Obj("Balloon" + row + i, new Vector3(-5 + 2 * i, -6 + 7 * row, 0), balloons.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(AudioSource));
                    balloon.GetComponent<SpriteRenderer>().sprite = Shell.Sprite("balloon" + i);
                    Particles("Pop", balloon.transform);
                    // The balloons and the HUD start inactive. The camera controller receives
                    // both.
                    balloon.AddComponent<LoadingBalloonController>();
                }
            camera.AddComponent<Animator>();
            var cameraController = camera.AddComponent<BalloonGameCameraController>().Set("balloonContainers", balloons).Set("hudCanvas", hud).Set("_game", true);
            var intro = camera.AddComponent<AnimationEventAt>();
            (intro.message, intro.time) = (nameof(BalloonGameCameraController.StartGame), 2f);
            var victory = Victory();
            // The result screen is hidden from the start, and the balloon manager receives it as
            // victoryWindow.
            victory.gameObject.SetActive(false);
            var manager = balloons.AddComponent<BalloonContainerManager>().Set("timerImage", Add<Image>("Fill", clock.transform))
                .Set("timerPointer", Obj("Hand", clock.transform, true, typeof(RectTransform)).transform).Set("victoryWindow", victory.gameObject)
                .Set("cameraController", cameraController).Set("_clock", clock);
            (manager.pointsBoard, manager.pointsBoardAdded, manager.mainBackBtn) = (Add<Text>("Points", hud.transform), Add<Text>("Added", hud.transform), BackButton().gameObject);
            Analytics();
        }

        /// <summary>The pump game: three balloon choices on the handler, the balloon, the pump with its air, and the puff.</summary>
        static void BuildPump()
        {
            Boot.BuildCamera();
            var game = Add<PumpControl>("PumpGame", null, typeof(AudioSource));
            game.handler = Obj("Handler", game.transform);
            // The three choices sit at x −4, 0 and 4. ToList runs immediately inside each pass, so
            // every choice gets its own four sprites, balloon{i}_0 to balloon{i}_3, for the
            // current i.
            for (int i = 0; i < 3; i++)
                Obj("Choice" + i, new Vector3(-4 + 4 * i, 3, 0), game.handler.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture))
                    .AddComponent<BalloonButton>().mySprites = Enumerable.Range(0, 4).Select(n => Shell.Sprite("balloon" + i + "_" + n)).ToList();
            game.balloon = Obj("Balloon", null, true, typeof(SpriteRenderer)).AddComponent<BalloonController>();
            // The air effect is a child of the pump, so it stays where the pump is. The puff has
            // no parent.
            game.pump = Obj("Pump", new Vector3(5, -3, 0), null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture));
            (game.airpumping, game.puff) = (Particles("Air", game.pump.transform), Particles("Puff"));
            (game.pumpSound, game.popSound, game.selectSound) = (Shell.Clip("pump"), Shell.Clip("pop"), Shell.Clip("select"));
            Analytics();
            BackButton();
        }

        /// <summary>The balloon carousel: four balloons around it, the turn buttons and the pump button (hidden while it
        /// turns), the pump, and the hazard button.</summary>
        static void BuildBalloonCarousel()
        {
            Boot.BuildCamera();
            var carousel = Obj("BalloonCarousel");
            // The slots sit on a circle of radius 2 around the vertical axis, 90° apart: i 0 at z
            // −2, i 1 at x 2, i 2 at z 2, i 3 at x −2. Balloon i uses normal_i and fat_i.
            for (int i = 0; i < 4; i++)
            {
                var slot = Obj("Slot_" + i, new Vector3(2 * Mathf.Sin(i * Mathf.PI / 2), 0, -2 * Mathf.Cos(i * Mathf.PI / 2)), carousel.transform);
                var balloon = Obj("Balloon", slot.transform, true, typeof(SpriteRenderer)).AddComponent<NewBalloonController>();
                (balloon.transform.localScale, balloon.normalBalloon, balloon.fatBalloon) = (Vector3.one * 0.8f, Shell.Sprite("normal_" + i), Shell.Sprite("fat_" + i));
            }
            var buttons = Obj("Buttons");
            var pump = Add<AirPumpControl>("AirPump", null, typeof(AudioSource));
            var controller = Add<ClickerCarouselController>("ClickerCarouselController").Set("_carousel", carousel.transform).Set("_btnContainer", buttons.transform);
            (controller.airpump, controller.BalloonContainer) = (pump, new List<NewBalloonController>());
            (controller.NormalSprites, controller.FatSprites) = (Enumerable.Range(0, 6).Select(i => Shell.Sprite("normal_" + i)).ToList(), Enumerable.Range(0, 6).Select(i => Shell.Sprite("fat_" + i)).ToList());
            (pump.controller, pump.puff, pump.pumpSound, pump.popSound) = (controller, Particles("Puff"), Shell.Clip("pump"), Shell.Clip("pop"));
            // Left, right and pump are the three buttons. Each gets press and release gestures and
            // two sprites named after the button with "_up" and "_down".
            foreach (var (name, type, at) in new[] { ("Left", NavigationButton.Type.Left, new Vector3(-6, 0, 0)), ("Right", NavigationButton.Type.Right, new Vector3(6, 0, 0)), ("PumpButton", NavigationButton.Type.AirPump, new Vector3(0, -4, 0)) })
            {
                var button = Obj(name, at, buttons.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(PressGesture), typeof(ReleaseGesture))
                    .AddComponent<NavigationButton>().Set("_controller", controller).Set("_pump", pump).Set("btnSprites", new List<Sprite> { Shell.Sprite(name + "_up"), Shell.Sprite(name + "_down") });
                button.myType = type;
            }
            var hazard = Obj("Hazard", new Vector3(6, 4, 0), null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture)).AddComponent<WarningButton>();
            (hazard.ligado, hazard.desligado) = (Color.yellow, Color.gray);
            Analytics();
            BackButton();
        }

        /// <summary>The dashboard car game: the dashboard's buttons call the car's handlers (the lever its turbo), the
        /// wheel, the car body and the view ride with the camera over three road tiles, each with a ramp, a gas can and
        /// studs; trees pass by on the roadside.</summary>
        static void BuildDashboard()
        {
            var camera = Boot.BuildCamera().transform;
            // The car body is a child of the camera, so it moves with the view. It is a 4 × 20
            // trigger on a kinematic body, which is how it meets obstacles without physics pushing
            // it.
            var body = Obj("CarBody", new Vector3(0, 0, 1), camera, typeof(CarCollision));
            Box(body, 4, 20).isTrigger = true;
            body.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var street = Add<StreetAnimation>("Street");
            var tiles = Enumerable.Range(0, 3).Select(i => Obj("Tile" + i, street.transform)).ToList();
            foreach (var tile in tiles)
            {
                var obstacles = new[] { "Ramp", "Gas", "RoadStuds" }.Select(tag => Obj(tag, tile.transform, true, typeof(SpriteRenderer))).ToList();
                // Every obstacle's tag is set to its own name, so "Ramp", "Gas" and "RoadStuds"
                // must be defined tags. All obstacles start inactive, three per tile and nine in
                // all.
                obstacles.ForEach(o => { o.tag = o.name; Box(o, 2, 2); o.SetActive(false); });
                tile.AddComponent<StreetScript>().Set("_obstacles", obstacles);
            }
            street.Set("streets", tiles.Select(t => t.transform).ToList());
            var audio = Add<SteerwheelAudioManager>("CarAudio", null, typeof(AudioSource)).Wire();
            var wheel = Obj("SteeringWheel", new Vector3(0, -3, 0), camera, typeof(SpriteRenderer));
            Box(wheel, 3, 3);
            var wheelControl = wheel.AddComponent<WheelControl>().Set("mainCamera", camera).Wire();

            var car = Add<CarManager>("Dashboard", null, typeof(Canvas));
            // This local Button hides GameParts.Button within this method. It parents under the
            // dashboard canvas and returns the Image, which is what CarManager's image fields
            // hold.
            Image Button(string name, UnityAction click)
            {
                var button = Obj(name, car.transform, true, typeof(Image), typeof(Button));
                button.GetComponent<Button>().onClick.AddListener(click);
                return button.GetComponent<Image>();
            }
            var outOfGas = Add<Image>("OutOfGas", car.transform);
            // The out-of-gas image starts fully transparent, so it is invisible until its color is
            // changed.
            outOfGas.color = Color.clear;
            var accelerator = Button("AcceleratorButton", car.Acelerate);
            accelerator.gameObject.AddComponent<ImageComponentDisable>().Set("_icon", Add<Image>("AcceleratorIcon", accelerator.transform).gameObject);
            car.Set("keyImg", Button("KeyButton", car.Key)).Set("acceleratorImg", accelerator).Set("brakeImg", Button("BrakeButton", car.Break))
                .Set("leverSwitchImg", Button("TurboLever", car.Turbo)).Set("waterImg", Button("WaterButton", car.WaterSplash))
                .Set("turnLeftImg", Button("TurnLeftButton", car.TurnLeftSignal)).Set("turnRightImg", Button("TurnRightButton", car.TurnRightSignal))
                .Set("alertImg", Button("AlertButton", car.AlertSignal)).Set("colorBtnImg", Button("ColorButton", car.ChangeColor))
                .Set("hornImg", Button("HornButton", audio.PlayHornSound)).Set("musicImg", Button("MusicButton", audio.ChangeMusic))
                .Set("gasFBImg", outOfGas).Set("_streetScript", street).Set("wheelControlScript", wheelControl).Set("carTransform", body.transform).Wire();
            // UI buttons only receive clicks when an EventSystem exists, so the dashboard needs
            // this one for its buttons to work.
            Add<EventSystem>("EventSystem");
            // There are two trees, one per side. Each runs from (±1, 1) to (±8, −5), so they drift
            // outward and down.
            foreach (var side in new[] { -1, 1 })
                Obj("Tree", null, true, typeof(SpriteRenderer)).AddComponent<TreeMovement>().Set("_manager", car)
                    .Set("_startPos", Obj("TreeStart", new Vector3(side, 1, 0), null).transform).Set("_endPos", Obj("TreeEnd", new Vector3(8 * side, -5, 0), null).transform)
                    .Set("_treeSprite", new List<Sprite> { Shell.Sprite("pine"), Shell.Sprite("oak") });
            Analytics();
            BackButton();
        }

        /// <summary>The gear-stick car game: the stick in the bumping car, the speeder and the meter, roadside things and a
        /// sign passing by, the indicator and wiper levers, the pedals, the tilting wheel and a tree coming closer.</summary>
        static void BuildGearStick()
        {
            Boot.BuildCamera();
            var sign = Obj("Sign", null, true, typeof(SpriteRenderer)).AddComponent<StreetmarkSpawn>()
                .Set("startPos", Obj("SignStart").transform).Set("endPos", Obj("SignEnd", new Vector3(6, -4, 0), null).transform);
            var car = Obj("Car", null, true, typeof(SpriteRenderer), typeof(Animator));
            // The stick rides in the car object, with its own sound, collider and tap gesture.
            var stick = Obj("Stick", new Vector3(0, -3, 0), car.transform, typeof(AudioSource), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture)).AddComponent<StickControl>();
            (stick.p1, stick.p2) = (Obj("LeftFrom", new Vector3(-1, 0, 0), null).transform, Obj("LeftTo", new Vector3(-6, -4, 0), null).transform);
            (stick.p3, stick.p4) = (Obj("RightFrom", new Vector3(1, 0, 0), null).transform, Obj("RightTo", new Vector3(6, -4, 0), null).transform);
            (stick.stuff1, stick.stuff2, stick.streetController) = (Obj("Stuff1", null, true, typeof(SpriteRenderer)), Obj("Stuff2", null, true, typeof(SpriteRenderer)), sign);
            (stick.speeder, stick.accelerometer) = (Obj("Speeder", null, true, typeof(Animator)), Obj("Meter", null, true, typeof(Animator)));
            (stick.stickN, stick.stickD, stick.stuff) = (Shell.Sprite("stickN"), Shell.Sprite("stickD"), new List<Sprite> { Shell.Sprite("tree"), Shell.Sprite("house") });
            // Only the indicator gets a PinnedTransformGesture in addition to its tap.
            Obj("Indicator", new Vector3(-3, -2, 0), null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(PinnedTransformGesture)).AddComponent<TurnIndicatorControl>();
            Obj("WiperLever", new Vector3(3, -2, 0), null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture)).AddComponent<WindShieldWiperControl>()
                .Set("wiper", Obj("Wiper", null, true, typeof(SpriteRenderer), typeof(Animator)));
            // The accelerator is a child of the CarControl object and carries press and release
            // gestures.
            var pedals = Add<CarControl>("Pedals");
            Obj("Accelerator", new Vector3(2, -4, 0), pedals.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(PressGesture), typeof(ReleaseGesture));
            Obj("SteeringWheel", new Vector3(0, -1, 0), null, typeof(SpriteRenderer)).AddComponent<SteerwheelControl>();
            // The tree moves between TreeStart and (0, −10).
            var tree = Obj("Tree", null, true, typeof(SpriteRenderer)).AddComponent<TreeControl>();
            (tree.startPoint, tree.finalPoint) = (Obj("TreeStart").transform, Obj("TreeEnd", new Vector3(0, -10, 0), null).transform);
            Analytics();
            BackButton();
        }
    }
}
