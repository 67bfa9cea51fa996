// The host's part for the memory, jigsaw, music, painting, writing and word-tile games: builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Es.InkPainter;
using Es.InkPainter.Sample;
using LansaTo.JigsawGame;
using LansaTo.MemoryGame;
using LansaTo.MusicGame;
using LansaTo.PaintingGame;
using LansaTo.WritingGame;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LansaTo.Example.GameParts;
using PaintingAudio = LansaTo.PaintingGame.AudioManager;
using WritingAudio = LansaTo.WritingGame.AudioManager;
using WritingManager = LansaTo.WritingGame.GameManager;

namespace LansaTo.Example
{
    /// <summary>
    /// Builds the learning-game scenes. Each Build method creates the objects its scene needs and
    /// wires their serialized fields by name through Set, using GameParts for the shared prefabs.
    /// </summary>
    public static class LearningGames
    {
        /// <summary>
        /// Only maps each scene name to its builder; nothing is created until navigation loads the
        /// scene.
        /// </summary>
        public static void RegisterScenes()
        {
            SceneManager.Register("MemoryGame", BuildMemory);
            SceneManager.Register("JigsawGame", BuildJigsaw);
            SceneManager.Register("MusicGame", BuildMusic);
            SceneManager.Register("PaintingGame", BuildPainting);
            SceneManager.Register("WritingGame", BuildWriting);
            SceneManager.Register("WordGame", BuildWord);
        }

        /// <summary>The result screen with its buttons: replay (the scene starts over) and next (the game's next round).</summary>
        static VictoryCanvasController Victory(UnityAction next)
        {
            // Replay calls the view's ResetGameScene. Next is whatever action the caller passes,
            // such as Playmat.KeepPlaying or LearnToWriteManager.InitGame.
            var victory = GameParts.Victory();
            Button(victory.transform, "Replay", victory.GetComponent<VictoryCanvasView>().ResetGameScene);
            Button(victory.transform, "Next", next);
            return victory;
        }

        /// <summary>An array of one of a game's private serializable inspector classes, fields given in order.</summary>
        static Array Data<T>(string type, params object[][] items)
        {
            // Finds the private nested type by name; if no type matches, t is null and
            // Array.CreateInstance throws.
            var t = typeof(T).GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
            var array = Array.CreateInstance(t, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                var data = Activator.CreateInstance(t);
                // Values go in by position, in the order GetFields returns the type's public
                // fields, so each inner array must list them in that order. More values than
                // fields throw an index error.
                for (int f = 0; f < items[i].Length; f++) t.GetFields()[f].SetValue(data, items[i][f]);
                array.SetValue(data, i);
            }
            return array;
        }

        /// <summary>The memory game: a layout of slots for each board size Playmat deals (4, 6, 8, 12 and 18 cards), three
        /// themes of nine sprites (the pairs of the largest board), the match particles, and the tutorial over the cards.</summary>
        static void BuildMemory()
        {
            // Builds the camera and analytics, then the playmat and the layout whose boards hold
            // the card slots.
            Boot.BuildCamera();
            Analytics();
            var playmat = Add<Playmat>("Playmat");
            var layout = Add<Layout>("Layouts");
            var layouts = new List<LayoutInfo>();
            // Makes one inactive board per card count, and layouts keys each board by its count as
            // text, e.g. "12".
            foreach (int count in new[] { 4, 6, 8, 12, 18 })
            {
                var board = Obj("Board" + count, layout.transform, false);
                // Up to 8 cards use two rows and more use three: 4 gives 2x2, 6 gives 3x2, 8 gives
                // 4x2, 12 gives 4x3 and 18 gives 6x3.
                int columns = count <= 8 ? count / 2 : count / 3, rows = count / columns;
                for (int i = 0; i < count; i++)
                {
                    // Centres the grid on the origin, 2.4 units between columns and 3 between
                    // rows, with i / columns as integer division. With 4 cards, card 0 lands at
                    // (-1.2, 1.5) and card 3 at (1.2, -1.5).
                    var position = new Vector3((i % columns - (columns - 1) / 2f) * 2.4f, ((rows - 1) / 2f - i / columns) * 3f, 0);
                    // The card is a child of its slot, with a 2D collider and a TapGesture so taps
                    // reach it.
                    var card = Obj("Card", Obj("Slot" + i, position, board.transform, typeof(Slot)).transform, true,
                        typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D), typeof(TapGesture));
                    Obj("Front", card.transform, true, typeof(SpriteRenderer));
                    card.AddComponent<Card>().Set("_flipClip", Shell.Clip("card_flip")).Set("_unflipClip", Shell.Clip("card_unflip"))
                        .Set("_victoryClip", Shell.Clip("card_match"));
                }
                layouts.Add(new LayoutInfo { Key = count.ToString(), Layout = board });
            }
            layout.Set("_layouts", layouts);
            var particles = Obj("MatchParticles");
            // Two inactive sparkle systems under one parent, handed to the playmat as particle.
            for (int i = 0; i < 2; i++) Obj("Sparkles" + i, particles.transform, false, typeof(ParticleSystem));
            var cards = Obj("Cards");
            // Nine sprites per theme, name_1 to name_9, one for each of the nine pairs on the
            // 18-card board.
            List<Sprite> Theme(string name) => Enumerable.Range(1, 9).Select(i => Shell.Sprite(name + "_" + i)).ToList();
            playmat.Set("toys", Theme("toys")).Set("animals", Theme("animals")).Set("park", Theme("park"))
                .Set("cardsContainer", cards).Set("layout", layout).Set("particle", particles)
                .Set("_victoryWindow", Victory(playmat.KeepPlaying)).Set("backButton", BackButton().gameObject);
            // The one highlighted object, the cards container, gives the tutorial one step.
            Tutorial<MemoryGameTutorialController>(cards).controller = playmat;
        }

        /// <summary>
        /// Returns a new mesh on every call, so no two pieces or tiles share one.
        /// </summary>
        static Mesh Quad() => new Mesh { uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) } };

        /// <summary>The jigsaw: pools of 25 pieces and 25 tiles (the largest puzzle, 5x5), the limiters at the screen's
        /// edges, the theme window with a button a theme under the tutorial's blocker, and the back button, which
        /// leaves a round for the theme window.</summary>
        static void BuildJigsaw()
        {
            Boot.BuildCamera();
            Analytics();
            var jigsaw = Add<JigsawController>("Jigsaw");
            var pieces = Obj("Pieces");
            var tiles = Obj("Tiles");
            // 25 is the piece count of the largest puzzle, 5x5, and each piece has a matching
            // background tile.
            for (int i = 0; i < 25; i++)
            {
                var piece = Obj("Piece" + i, pieces.transform, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource), typeof(BoxCollider2D),
                    typeof(Rigidbody2D), typeof(TransformGesture), typeof(Transformer), typeof(PieceAnimator)).AddComponent<Piece>();
                // Kinematic, so gravity and collisions don't move the piece; it moves only through
                // its gesture and Transformer.
                piece.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                (piece.transformGesture, piece.rightSound, piece.wrongSound) = (piece.GetComponent<TransformGesture>(), Shell.Clip("piece_right"), Shell.Clip("piece_wrong"));
                var tile = Obj("Tile" + i, tiles.transform, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(BackgroundPiece));
                // Piece and tile get the same mesh setup and a 0.333-unit square collider.
                foreach (var quad in new[] { piece.gameObject, tile })
                    (quad.GetComponent<MeshFilter>().mesh, quad.GetComponent<BoxCollider2D>().size) = (Quad(), Vector2.one * 0.333f);
            }
            // Makes four trigger strips at the screen's edges, each named and tagged alike. The
            // tags must exist in the project, since assigning an undefined tag throws.
            foreach (var (tag, x, y, width, height) in new[] { ("LimiterUP", 0f, 5.25f, 18f, 0.5f), ("LimiterDOWN", 0f, -5.25f, 18f, 0.5f),
                ("LimiterLEFT", -9.1f, 0f, 0.5f, 10f), ("LimiterRIGHT", 9.1f, 0f, 0.5f, 10f) })
            {
                var limiter = Obj(tag, new Vector3(x, y, 0), null, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
                (limiter.tag, limiter.size, limiter.isTrigger) = (tag, new Vector2(width, height), true);
            }
            var selection = Obj("ThemeSelection", null, true, typeof(Canvas));
            // Skip(1) leaves out the enum's first name, so every theme from the second on gets a
            // button. Each lambda captures its own theme name.
            foreach (var theme in Enum.GetNames(typeof(JigsawController.GameThemes)).Skip(1))
                Button(selection.transform, theme, () => jigsaw.SetCurrentTheme(theme));
            // As the last child of the canvas, the blocker draws over the theme buttons; the
            // tutorial holds it.
            var blocker = Obj("BlockThemeSelection", selection.transform, true, typeof(Image));
            var back = Button(null, "BackButton");
            // Listeners run in the order they were added, so the click sound plays before the
            // controller handles the back press.
            back.onClick.AddListener(back.gameObject.AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("back_click")).PlaySound);
            back.onClick.AddListener(jigsaw.OnBackButtonClick);
            var grid = Add<GridController>("Grid").Set("_backgroundPiecesContainer", tiles).Set("background", Obj("GridBackground", null, true, typeof(SpriteRenderer)));
            // The four connector and wall textures are blank 64x64 textures, told apart only by
            // name.
            jigsaw.Set("allPiecesContainer", pieces).Set("selectionWindow", selection).Set("_victoryWindow", Victory(jigsaw.RestartGame))
                .Set("buttonBack", back.gameObject).Set("controller", grid).Set("pieceCamera", Obj("PieceCamera", null, true, typeof(Camera)))
                .Set("connector", new Texture2D(64, 64) { name = "connector" }).Set("invertedConnector", new Texture2D(64, 64) { name = "inverted_connector" })
                .Set("wallRound", new Texture2D(64, 64) { name = "wall_round" }).Set("wallFlat", new Texture2D(64, 64) { name = "wall_flat" });
            Tutorial<JigsawTutorialController>(selection).blockThemeSelection = blocker;
        }

        /// <summary>The music game: the Default theme's clips, a piano of eight keys and drums of four pads on the
        /// instruments' layer, a selection button each, the Default theme's button, and ten voices.</summary>
        static void BuildMusic()
        {
            Boot.BuildCamera();
            Analytics();
            BackButton();
            // Eight notes and four pads. Their clips fill the Default theme below, and their
            // counts set the number of keys.
            var notes = new[] { "do", "re", "mi", "fa", "sol", "la", "si", "do_high" };
            var pads = new[] { "kick", "snare", "tom", "cymbal" };
            // Through Data this is one InstrumentTheme of Default and its data. That data has two
            // entries: Piano with the eight note clips and Drums with the four pad clips.
            Add<InstrumentsThemeController>("Themes").Set("_themes", Data<InstrumentsThemeController>("InstrumentTheme", new object[] { MusicThemes.Default,
                Data<InstrumentsThemeController>("InstrumentThemeData", new object[] { Instrument.Piano, notes.Select(Shell.Clip).ToArray() },
                    new object[] { Instrument.Drums, pads.Select(Shell.Clip).ToArray() }) }));
            var canvas = Obj("Canvas", null, true, typeof(Canvas)).transform;
            // Each key is put on this layer, and each controller gets a mask with only this
            // layer's bit set, e.g. layer 8 gives 256.
            int layer = LayerMask.NameToLayer("Instruments");
            InstrumentSelectionController.InstrumentData Keys<T>(Instrument instrument, int keys, float width) where T : InstrumentController
            {
                var controller = Add<T>(instrument.ToString()).Set("_instrument", instrument).Set("_instrumentLayer", (LayerMask)(1 << layer));
                for (int i = 0; i < keys; i++)
                {
                    // Keys are centred on x 0, width apart. The eight piano keys at 1.8 run from
                    // -6.3 to 6.3, and the four drum pads at 3.6 run from -5.4 to 5.4.
                    var key = Obj("Key" + i, new Vector3((i - (keys - 1) / 2f) * width, -1, 0), controller.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
                    key.layer = layer;
                    // Each collider is 90% of the spacing wide, leaving a gap between neighbouring
                    // keys.
                    key.GetComponent<BoxCollider2D>().size = new Vector2(width * 0.9f, 4);
                    // Indexes count from 0 in key order, the same order as the notes or pads
                    // array.
                    key.AddComponent<InstrumentTouch>().Set("_index", i);
                }
                var button = Button(canvas, instrument + "Button");
                var select = button.gameObject.AddComponent<InstrumentSelectionButton>().Set("_instrument", instrument)
                    .Set("_selectionGameObject", Obj("Selected", button.transform, true, typeof(Image)));
                button.onClick.AddListener(select.OnClick);
                // Each instrument's entry joins its controller and its selection button.
                return new InstrumentSelectionController.InstrumentData { Instrument = instrument, InstrumentObject = controller, Button = select };
            }
            Add<InstrumentSelectionController>("Instruments").Set("_instruments", new[] { Keys<InstrumentController>(Instrument.Piano, notes.Length, 1.8f),
                Keys<DrumsController>(Instrument.Drums, pads.Length, 3.6f) });
            var theme = Button(canvas, "DefaultTheme");
            var themeButton = theme.gameObject.AddComponent<ThemeSelectionButton>().Set("_theme", MusicThemes.Default)
                .Set("_selectionGameObject", Obj("Selected", theme.transform, true, typeof(Image)));
            theme.onClick.AddListener(themeButton.OnClick);
            // One theme entry, Default, paired with its button.
            Add<ThemeSelectionController>("ThemeSelection").Set("_themes", Data<ThemeSelectionController>("ThemeSelectionData", new object[] { MusicThemes.Default, themeButton }));
            var audio = Add<MusicGameAudioController>("Audio");
            // Ten child audio sources for the audio controller.
            for (int i = 0; i < 10; i++) Obj("Voice" + i, audio.transform, true, typeof(AudioSource));
        }

        /// <summary>
        /// Ten swatch colours. The name also names each swatch and its clips, e.g. "Red_pt".
        /// </summary>
        static readonly (string name, Color color)[] Colours =
        {
            ("Red", Color.red), ("Orange", new Color(1, 0.5f, 0, 1)), ("Yellow", Color.yellow), ("Green", Color.green), ("Cyan", Color.cyan),
            ("Blue", Color.blue), ("Purple", new Color(0.5f, 0, 0.5f, 1)), ("Pink", Color.magenta), ("Brown", new Color(0.55f, 0.27f, 0.07f, 1)), ("Black", Color.black),
        };

        /// <summary>
        /// Each picture's name in Portuguese, English and Spanish; the English one names the object
        /// and its clips.
        /// </summary>
        static readonly (string pt, string en, string es)[] Pictures =
            { ("Casa", "House", "Casa"), ("Gato", "Cat", "Gato"), ("Carro", "Car", "Coche"), ("Árvore", "Tree", "Árbol"), ("Peixe", "Fish", "Pez") };

        /// <summary>The painting game: the canvas, the painter, the spray pencil, pictures named in three languages, a
        /// palette of ten colours on seventeen spots (it scrolls seven), the eraser, the three sizes, the language
        /// flags, the picture arrows, and the tutorial over the controls; the game waits disabled until it ends.</summary>
        static void BuildPainting()
        {
            Boot.BuildCamera();
            Analytics();
            BackButton();
            Add<MousePainter>("MousePainter");
            // The ink canvas sits on a mesh collider scaled to 8 by 6.
            Obj("Canvas", null, true, typeof(MeshCollider), typeof(InkCanvas)).transform.localScale = new Vector3(8, 6, 1);
            var pencil = Obj("Pencil", null, true, typeof(Rigidbody), typeof(SphereCollider), typeof(DrawEmitterControl), typeof(PencilController), typeof(ParticleLauncher));
            pencil.layer = 2;  // Ignore Raycast: the painter's ray goes through it
            pencil.GetComponent<SphereCollider>().isTrigger = true;
            // The same spray system fills both the particleLauncher and pSystem fields.
            var spray = Add<ParticleSystem>("Spray", pencil.transform);
            pencil.GetComponent<ParticleLauncher>().Set("particleLauncher", spray).Set("pSystem", spray).Set("emitterControl", pencil.GetComponent<DrawEmitterControl>());

            var game = Obj("PaintingGame");
            Obj("Audio", game.transform, true, typeof(AudioSource)).AddComponent<PaintingAudio>().Set("eraserClip", Shell.Clip("eraser"));
            T Control<T>(string name, Transform parent, params Type[] more) where T : Component =>
                Obj(name, parent, true, more.Concat(new[] { typeof(TapGesture) }).ToArray()).AddComponent<T>();
            var palette = Obj("Palette", game.transform, true, typeof(PaletteController), typeof(PaletteScrollController));
            foreach (var (name, color) in Colours)
            {
                // Each swatch gets its colour, an empty gradient and one splatter material made
                // from the "Splat" shader.
                var swatch = Control<ColorController>(name, palette.transform, typeof(SpriteRenderer)).Set("myColor", color).Set("mySplatter", new Gradient())
                    .Set("splatterPatterns", new List<Material> { new Material(Shader.Find("Splat")) });
                (swatch.portugueseClip, swatch.englishClip, swatch.spanishClip) = (Shell.Clip(name + "_pt"), Shell.Clip(name + "_en"), Shell.Clip(name + "_es"));
                Obj("Splatter", swatch.transform, true, typeof(ParticleSystem));
            }
            // Makes seventeen spots, the ten colours plus seven, 0.9 apart at x -6.5: spot 0 sits
            // at y -10.3, spot 7 at -4 and spot 16 at 4.1.
            var spots = Enumerable.Range(0, Colours.Length + 7)
                .Select(i => Obj("Spot" + i, new Vector3(-6.5f, (i - 7) * 0.9f - 4, 0), palette.transform).transform).ToList();
            palette.GetComponent<PaletteScrollController>().Set("spots", spots)
                .Set("scrollUpButton", Obj("Up", game.transform, true, typeof(SpriteRenderer), typeof(TapGesture)).GetComponent<TapGesture>())
                .Set("scrollDownButton", Obj("Down", game.transform, true, typeof(SpriteRenderer), typeof(TapGesture)).GetComponent<TapGesture>());
            var eraser = Control<EraserButtonController>("Eraser", game.transform, typeof(SpriteRenderer))
                .Set("normal", Shell.Sprite("eraser")).Set("pressed", Shell.Sprite("eraser_pressed"));
            var sizes = Obj("Sizes", game.transform, true, typeof(PencilSizeController));
            foreach (var size in new[] { PencilSizeController.Size.Pencil, PencilSizeController.Size.Brush, PencilSizeController.Size.Atomic })
                Control<PencilSizeButtonController>(size.ToString(), sizes.transform, typeof(SpriteRenderer), typeof(Animator))
                    .Set("mySize", size).Set("startPencil", size == PencilSizeController.Size.Pencil);
            var languages = Obj("Languages", game.transform, true, typeof(LanguageController));
            foreach (var language in new[] { LanguageController.Language.PT_BR, LanguageController.Language.US_EN, LanguageController.Language.ES_SP })
                Control<LanguageButtonController>(language.ToString(), languages.transform, typeof(SpriteRenderer))
                    .Set("myLanguage", language).Set("normal", Shell.Sprite("flag_" + language)).Set("pressed", Shell.Sprite("flag_" + language + "_pressed"));
            var forward = Control<PaintingScrollButtonController>("Forward", game.transform, typeof(SpriteRenderer)).Set("myWay", PaintingScrollButtonController.Way.Forward);
            var backward = Control<PaintingScrollButtonController>("Backward", game.transform, typeof(SpriteRenderer)).Set("myWay", PaintingScrollButtonController.Way.Backward);
            // Backward starts hidden, so only the forward arrow shows at first.
            backward.gameObject.SetActive(false);
            var pictures = Pictures.Select(p =>
            {
                var picture = Obj(p.en, game.transform, false, typeof(SpriteRenderer)).AddComponent<PaintingController>();
                (picture.portugueseName, picture.englishName, picture.spanishName) = p;
                (picture.portugueseSound, picture.englishSound, picture.spanishSound) = (Shell.Clip(p.en + "_pt"), Shell.Clip(p.en + "_en"), Shell.Clip(p.en + "_es"));
                return picture;
            }).ToList();
            var mechanics = game.AddComponent<PaintMechanics>().Set("listPaintings", pictures).Set("_forwardButton", forward.gameObject).Set("_backButton", backward.gameObject);
            // The picture's name text lives on a second canvas.
            mechanics.paintingNameText = Add<Text>("PaintingName", Obj("Canvas", null, true, typeof(Canvas)).transform);
            // Disabled, so its Update doesn't run until something enables it; the tutorial below
            // holds it as its controller.
            mechanics.enabled = false;
            // Four highlighted objects make four tutorial steps, with clips tutorial-step0 to
            // tutorial-step3.
            Tutorial<PaintingGameTutorialController>(palette, sizes, eraser.gameObject, languages).controller = mechanics;
        }

        /// <summary>The vowels and the dots of their strokes, in order.</summary>
        static readonly (string letter, string dots)[] Vowels =
        {
            ("A", "-2,-3 -1,0 0,3 1,0 2,-3"), ("E", "1.5,3 -1.5,3 -1.5,0 -1.5,-3 1.5,-3"), ("I", "0,3 0,1 0,-1 0,-3"),
            ("O", "0,3 -2,1.5 -2,-1.5 0,-3 2,-1.5 2,1.5"), ("U", "-1.5,3 -1.5,-1.5 0,-3 1.5,-1.5 1.5,3"),
        };

        /// <summary>The writing game: the vowels with the dots of their strokes on a board the brush sprays over, the
        /// tracer that shows a stroke, the next, previous and redo buttons, and the game under its tutorial (inactive
        /// until the tutorial ends).</summary>
        static void BuildWriting()
        {
            Boot.BuildCamera();
            Analytics();
            BackButton();
            // The 12 by 8 board collider is what the brush sprays over.
            Obj("Board", null, true, typeof(BoxCollider)).transform.localScale = new Vector3(12, 8, 1);
            // One letter clip per vowel, in the vowels' order.
            var voice = Obj("Audio", null, true, typeof(AudioSource)).AddComponent<WritingAudio>().Set("eraserClip", Shell.Clip("eraser"))
                .Set("letterClipList", Vowels.Select(v => Shell.Clip(v.letter)).ToList());
            var brush = Obj("Brush", null, true, typeof(Rigidbody), typeof(SphereCollider), typeof(DrawEmitterControl), typeof(ParticleLauncher), typeof(BrushController));
            brush.GetComponent<SphereCollider>().isTrigger = true;
            var trail = Add<ParticleSystem>("Trail", brush.transform);
            // As in the painting game, one trail system fills both particle fields.
            brush.GetComponent<ParticleLauncher>().Set("particleLauncher", trail).Set("pSystem", trail).Set("emitterControl", brush.GetComponent<DrawEmitterControl>());
            var tracer = Add<TracerFlare>("Tracer");
            Add<ParticleSystem>("Flare", tracer.transform);
            var container = Obj("Letters");
            var letters = Vowels.Select(v =>
            {
                var letter = Obj(v.letter, container.transform, true, typeof(SpriteRenderer)).AddComponent<Letter>();
                // The dots string splits at spaces into points and each point at the comma, so
                // "1.5,3" gives (1.5, 3). The invariant culture reads "1.5" as a decimal whatever
                // the device's locale.
                foreach (var dot in v.dots.Split(' ').Select(d => d.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray()))
                    Obj("Dot", new Vector3(dot[0], dot[1], 0), letter.transform, typeof(LetterDot));
                return letter;
            }).ToList();
            // Inactive, so the manager's Awake and Start wait until the object is activated. The
            // button lambdas below read manager only when clicked.
            var manager = Obj("GameManager", null, false).AddComponent<WritingManager>();
            var canvas = Obj("Canvas", null, true, typeof(Canvas)).transform;
            // The palette holds five brush colours.
            manager.Set("lettersList", letters).Set("lettersContainer", container).Set("palette", new List<Color> { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta })
                .Set("pencil", brush.GetComponent<BrushController>()).Set("tracer", tracer).Set("correct", Add<ParticleSystem>("Correct")).Set("audioManager", voice)
                .Set("callNextLetterButton", Button(canvas, "Next", () => manager.ButtonControl(true)).gameObject)
                .Set("callPreviousLetterButton", Button(canvas, "Previous", () => manager.ButtonControl(false)).gameObject)
                .Set("pLauncher", brush.GetComponent<ParticleLauncher>());
            Button(canvas, "Redo", manager.RestartLetter);
            // With no highlighted objects, Math.Max still gives the tutorial one step.
            Tutorial<WritingGameTutorialController>().controller = manager;
        }

        static readonly List<string> Words = new List<string> { "BOLA", "GATO", "PATO", "SAPO", "VACA", "BOLO", "MESA", "SUCO", "FOCA", "CASA" };

        /// <summary>The word game, on a screen-space canvas (positions in pixels, no camera): a row of draggable tiles and a
        /// row of word tiles, as many as the words' letters, the words, and the result screen, whose next button deals
        /// a new word.</summary>
        static void BuildWord()
        {
            // No camera is built, because the canvas is screen space.
            Analytics();
            var back = BackButton().gameObject;
            var canvas = Obj("Canvas", null, true, typeof(Canvas)).transform;
            var manager = Add<LearnToWriteManager>("LearnToWrite");
            Transform Row(string name)
            {
                var row = Obj(name, canvas).transform;
                // Words.Max gives 4, the length of the longest word, so each row has four tiles.
                for (int i = 0; i < Words.Max(w => w.Length); i++)
                {
                    var tile = Obj(name + i, row, true, typeof(BoxCollider), typeof(TransformGesture), typeof(Transformer)).AddComponent<LetterBehavior>();
                    // The collider size is in canvas pixels, 100 by 100.
                    tile.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
                    tile.bg = Add<RawImage>("Background", tile.transform);
                    tile.letter = Add<Text>("Letter", tile.transform);
                }
                return row;
            }
            // ToList hands the manager a copy of Words, and Row builds both rows with the same
            // kind of tiles.
            manager.Set("listOfWords", Words.ToList()).Set("victoryCanvas", Victory(manager.InitGame).gameObject).Set("backButton", back)
                .Set("container_obj", Row("Container")).Set("deposit_obj", Row("Deposit"));
        }
    }
}
