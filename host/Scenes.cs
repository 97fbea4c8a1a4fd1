// The host's scenes: what the engine would load from the game's two scenes and its prefabs, built
// in code with blank placeholder art and audio. Each [SerializeField] the code reads is filled by
// name, and each button, slider and toggle is wired to the handler its name implies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BRIVETO.Action;
using BRIVETO.Sound;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Start builds the loading scene through Engine.Build. BuildGame then runs each time a scene
    /// with build index 1 is loaded, filling that scene with the game's objects.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Data files are read from an Assets folder beside the program, not from the working
        /// directory.
        /// </summary>
        static readonly string Assets = Path.Combine(AppContext.BaseDirectory, "Assets");

        public static void Start()
        {
            // Subscribed before the loading scene is built, so any later load of scene 1 is
            // caught; every such load builds the game objects again.
            SceneManager.sceneLoaded += (scene, mode) => { if (scene.buildIndex == 1) BuildGame(); };
            Engine.Build(BuildLoading);
        }

        // ---- building blocks ----

        static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // Parented with worldPositionStays false, so the local transform is kept as created.
            if (parent != null) go.transform.SetParent(parent, false);
            // Objects created inactive are the layers and parts hidden at start.
            go.SetActive(active);
            return go;
        }

        /// <summary>Adds a component and fills its fields by name: Add&lt;T&gt;(go, "_field", value, ...).</summary>
        static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            // Reuses a component of that type already on the object, otherwise adds one, so fields
            // can also be filled on an existing component.
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Set(c, fields);
            return c;
        }

        static void Set(object target, params object[] fields)
        {
            // Arguments alternate field name and value, so ("_a", 1, "_b", x) sets two fields.
            for (int i = 0; i < fields.Length; i += 2)
            {
                FieldInfo f = null;
                // Walks from the concrete type up through base types with DeclaredOnly, so private
                // base-class fields are found; the most derived declaration wins.
                for (var t = target.GetType(); f == null && t != null; t = t.BaseType)
                    f = t.GetField((string)fields[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                // A name no type declares leaves f null, and the call throws here.
                f.SetValue(target, fields[i + 1]);
            }
        }

        static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Go(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
        {
            var go = Go(name, parent);
            var b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            // The label is a child named name + "Label"; Runner.Find matches a button by its
            // object name or by this text.
            if (label != null) Text(name + "Label", go.transform, label);
            return b;
        }

        /// <summary>
        /// A sprite carrying only a name, which Look prints for images that use it.
        /// </summary>
        static Sprite Blank(string name) => new Sprite { name = name };

        static AudioAsset Audio(string key, BRIVETO.Sound.AudioType type = BRIVETO.Sound.AudioType.SFX, float length = 1f)
        {
            var a = ScriptableObject.CreateInstance<AudioAsset>();
            a._key = key;
            a._type = type;
            // Each asset holds one clip of the given length: one second unless stated, 60 for the
            // background music below.
            a._clipDatas.Add(new AudioClipData { _clip = AudioClip.Create(key, length) });
            return a;
        }

        static DOTweenAnimation Tween(GameObject go, string id, float duration, params UnityAction[] onComplete)
        {
            var t = go.AddComponent<DOTweenAnimation>();
            // Id and duration are set as fields; onComplete listeners are added in the order
            // given.
            Set(t, "id", id, "duration", duration);
            foreach (var a in onComplete) t.onComplete.AddListener(a);
            return t;
        }

        /// <summary>A graphic: an Animator and a blank SpriteRenderer.</summary>
        static GameObject Graphic(string name)
        {
            // Not parented; callers either wrap it in a prefab or parent it themselves.
            var go = new GameObject(name);
            go.AddComponent<Animator>();
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        /// <summary>
        /// The builder is handed to GameObject.Prefab under the given name rather than called here.
        /// </summary>
        static GameObject Prefab(string name, Func<GameObject> build) => GameObject.Prefab(name, build);

        // ---- scene 0: loading ----

        static void BuildLoading()
        {
            // The long-lived managers of scene 0 come first, each on its own object, before the
            // loading canvas that refers to them.
            Add<PlayGameServices>(Go("PlayGameServices"));
            Add<FBDatabase>(Go("FBDatabase"));
            Add<Data>(Go("Data"));
            Add<PlayerManager>(Go("PlayerManager"));
            var sound = Go("SoundManager");
            // The SFX entry is a plain child object, while the BGM entry is an AudioSource on
            // another child.
            Add<SoundManager>(sound, "_bgm_FadeTime", 1f, "_sources_SFX", Go("SFX", sound.transform),
                "_source_BGM", Go("BGM", sound.transform).AddComponent<AudioSource>());
            Add<ActionManager>(Go("ActionManager"));
            Add<Admob>(Go("Admob"));

            var canvas = Go("LoadingCanvas").transform;
            var popups = Go("Popups", canvas).transform;
            // The row prefab is built before the leaderboard prefab so the leaderboard can hold it
            // as _rowRef.
            var row = Prefab("LeaderRow", () =>
            {
                var go = new GameObject("LeaderRow");
                go.AddComponent<Image>();
                Add<LeaderItemUI>(go, "_txtOrder", Text("Order", go.transform), "_txtName", Text("Name", go.transform),
                    "_txtScore", Text("Score", go.transform));
                return go;
            });
            var leaderboard = Prefab("DialogLeaderboard", () =>
            {
                var go = new GameObject("DialogLeaderboard");
                Add<DialogLeaderboard>(go, "_content", Go("Rows", go.transform).transform, "_rowRef", row,
                    "_closeButton", Button("Close", go.transform, null, "CLOSE"));
                return go;
            });
            // The progress image sits on the canvas, not under the layer; leaderboard dialogs are
            // given Popups as their parent.
            var layer = Add<LoadingLayer>(Go("LoadingLayer", canvas), "_progress", Go("Progress", canvas).AddComponent<Image>(),
                "_loadingBGM", Audio("loading", BRIVETO.Sound.AudioType.BGM, 60), "_themeBGM", Audio("theme", BRIVETO.Sound.AudioType.BGM, 60),
                "_parent", popups, "_loeaderBoardTemp", leaderboard);
            // The Play button is made after the layer because its handler is the layer's own
            // method; it is then stored back in _btnPlay. The Leaderboard button is only wired,
            // not stored.
            Set(layer, "_btnPlay", Button("Play", canvas, layer.OnPlayClick, "PLAY"));
            Button("Leaderboard", canvas, layer.OnTestLeaderClick, "LEADERBOARD");
            Add<DebugLevel>(Go("DebugLevel"));
        }

        // ---- scene 1: game ----

        static void BuildGame()
        {
            // The canvas comes first because every layer below is parented under it.
            var canvas = Add<GameCanvas>(Go("GameCanvas"));
            var ct = canvas.transform;

            // Main menu: the panel is shown while its "Show" tween plays and hidden when "Hide" ends.
            var main = Go("MainMenuLayer", ct);
            var menuObj = Go("Menu", main.transform);
            var panel = Go("MenuPanel", menuObj.transform);
            var mainLayer = Add<MainMenuLayer>(main, "_bgFrom", Go("BgFrom", main.transform).transform,
                "_logoFrom", Go("LogoFrom", main.transform).transform, "_menuFrom", Go("MenuFrom", main.transform).transform,
                "_bgObj", Go("Background", main.transform), "_logoObj", Go("Logo", main.transform), "_menuObj", menuObj);
            // The panel is switched on as soon as Show starts playing; OnShowed is called when
            // Show completes.
            Tween(menuObj, "Show", 0.5f, mainLayer.OnShowed).onPlay.AddListener(() => panel.SetActive(true));
            // On Hide's completion, the panel is switched off before OnHided runs, since listeners
            // fire in order.
            Tween(menuObj, "Hide", 0.5f, () => panel.SetActive(false), mainLayer.OnHided);
            UnityAction[] menuClicks = { mainLayer.OnMenu_0_Click, mainLayer.OnMenu_1_Click, mainLayer.OnMenu_2_Click, mainLayer.OnMenu_3_Click };
            // Button i is wired to OnMenu_i_Click, and its empty label text is stored in _menu0 to
            // _menu3 for the layer to fill.
            for (int i = 0; i < 4; i++)
                Set(mainLayer, "_menu" + i, Button("Menu" + i, panel.transform, menuClicks[i], "").GetComponentInChildren<TextMeshProUGUI>());

            // The game menu, adventure and quit layers all start inactive; only the main menu
            // layer is active.
            var gm = Go("GameMenuLayer", ct, false);
            var gmt = gm.transform;
            var gameMenu = Add<GameMenuLayer>(gm, "_txtScore", Text("Score", gmt), "_score", Go("ScoreIcon", gmt).transform,
                "_snake", Go("Snake", gmt).transform, "_txtTime", Text("Time", gmt));
            var help = Button("Help", gmt, gameMenu.OnHelpClick);
            // The count shows on its button, and hides with it.
            Set(gameMenu, "_btnWorldMap", Button("WorldMap", gmt, gameMenu.OnWorldMapClick), "_btnHelp", help,
                "_btnVideo", Button("Video", gmt, gameMenu.OnVideoClick), "_txtHelpCount", Text("HelpCount", help.transform));
            // These four buttons are only wired to handlers, not stored in any field.
            Button("Undo", gmt, gameMenu.OnUndoMoveClick);
            Button("Reset", gmt, gameMenu.OnResetMazeClick);
            Button("Options", gmt, gameMenu.OnOptionsClick);
            Button("QuitToMain", gmt, gameMenu.OnQuitToMainClick);

            var adv = Go("AdventureLayer", ct, false);
            // Fifteen chapter buttons with no handler and fifteen treasure images, named from 1 to
            // 15.
            var advLayer = Add<AdventureLayer>(adv,
                "_chapterButtons", Enumerable.Range(1, 15).Select(i => Button("Chapter" + i, adv.transform)).ToArray(),
                "_treasures", Enumerable.Range(1, 15).Select(i => Go("Treasure" + i, adv.transform).AddComponent<Image>()).ToArray());
            var quit = Go("QuitLayer", ct, false);
            Text("Bye", quit.transform, "See you!");
            // The canvas is given references to all four layers, including the inactive ones.
            Set(canvas, "_gameMenuLayer", gameMenu, "_adventureLayer", advLayer, "_mainMenuLayer", mainLayer, "_quitLayer", quit);

            // Dialog prefabs are registered before the Game object is created and filled.
            BuildDialogs();

            var game = Go("Game").AddComponent<Game>();
            var pyramid = Go("PyramidLevel", ct);
            var pt = pyramid.transform;
            var board = Go("Board");
            var arrow = Go("Arrow");
            arrow.AddComponent<Animator>().SetClip("Show", 0.2f, "OnHided");
            var dpad = Go("DPadCanvas");
            var ctrl = Go("DPad", dpad.transform);
            ctrl.AddComponent<RectTransform>();
            // The DraggableUI sits on the D-pad controller itself, so a drag command aimed at
            // "DPad" reaches it.
            ctrl.AddComponent<DraggableUI>();
            var pad = Add<DPadCanvas>(dpad, "_controller", ctrl.transform);
            Button("Up", ctrl.transform, pad.OnUp);
            Button("Down", ctrl.transform, pad.OnDown);
            Button("Left", ctrl.transform, pad.OnLeft);
            Button("Right", ctrl.transform, pad.OnRight);
            Button("Center", ctrl.transform, pad.OnCenter);

            // The Game component gets every scene reference and prefab in one call; the board,
            // character prefabs, ranks and chapter data are all built or loaded here.
            Set(game, "_mainMenuLayer", mainLayer, "_gameMenuLayer", gameMenu, "_adventureLayer", advLayer,
                "_floor", Go("Floor").AddComponent<SpriteRenderer>(), "_arrow", arrow.AddComponent<Arrow>(),
                "_board", BuildBoard(board), "_startExplorer", Go("StartExplorer").transform,
                "_pyramidLevel", Add<PyramidLevel>(pyramid, "_txtMode", Text("Mode", pt), "_txtPyramid", Text("Pyramid", pt),
                    "_txtChamber", Text("Chamber", pt), "_imgTreasure", Go("LevelTreasure", pt).AddComponent<Image>()),
                "_dpadCanvas", pad, "_explorerRef", ExplorerPrefab(), "_mummyRef", MummyPrefab(), "_scorpionRef", ScorpionPrefab(),
                "_fullDarkRef", DarkPrefab(), "_backWallRef", BackWallPrefab(), "_rankAssets", Ranks(),
                "_classicsAsset", Chapters("classic.txt"), "_adventureAsset", Chapters("adventure.txt"),
                "_finishLevelSFX", Audio("finish"), "_floor6", Blank("floor6"), "_floor8", Blank("floor8"), "_floor10", Blank("floor10"));
        }

        static void BuildDialogs()
        {
            // One Dialogs object holds a prefab reference for each dialog type.
            var dialogs = Add<Dialogs>(Go("Dialogs"));
            // Builds a prefab whose builder creates the object, adds a T, and passes object,
            // transform and component to fill.
            GameObject DialogPrefab<T>(string name, Action<GameObject, Transform, T> fill) where T : Dialog => Prefab(name, () =>
            {
                var go = new GameObject(name);
                fill(go, go.transform, go.AddComponent<T>());
                return go;
            });
            // One ExplorerUI prefab is shared by both result dialogs.
            var explorerUI = Prefab("ExplorerUI", () => Graphic("ExplorerUI"));
            Set(dialogs,
                "_dialogMessageRef", DialogPrefab<DialogMessage>("DialogMessage", (go, t, d) =>
                {
                    var ok = Button("OK", t);
                    Set(d, "_titleText", Text("Title", t), "_contentText", Text("Content", t), "_okButton", ok, "_okText", Text("OKLabel", ok.transform, "OK"));
                }),
                "_dialogConfirmRef", DialogPrefab<DialogConfirm>("DialogConfirm", (go, t, d) =>
                {
                    Button yes = Button("Yes", t), no = Button("No", t);
                    Set(d, "_titleText", Text("Title", t), "_contentText", Text("Content", t), "_yesButton", yes, "_yesText", Text("YesLabel", yes.transform, "YES"),
                        "_noButton", no, "_noText", Text("NoLabel", no.transform, "NO"));
                }),
                "_dialogConfirmCheckRef", DialogPrefab<DialogCheckConfirm>("DialogCheckConfirm", (go, t, d) =>
                {
                    var ok = Button("OK", t);
                    Set(d, "_titleText", Text("Title", t), "_contentText", Text("Content", t), "_checkToggle", Go("Check", t).AddComponent<Toggle>(),
                        "_checkText", Text("CheckLabel", t), "_okButton", ok, "_okText", Text("OKLabel", ok.transform, "OK"));
                }),
                "_dialogFindTreasureRef", DialogPrefab<DialogFindTreasure>("DialogFindTreasure", (go, t, d) => Set(d,
                    "_imgTreasure", Go("Treasure", t).AddComponent<Image>(), "_contentText", Text("Content", t),
                    "_closeButton", Button("Close", t, null, "CLOSE"))),
                "_dialogDonateRef", DialogPrefab<DialogDonate>("DialogDonate", (go, t, d) => Set(d,
                    "_buyButton", Button("Buy", t, null, "BUY"), "_closeButton", Button("Close", t, null, "CLOSE"))),
                "_dialogTreasureRef", DialogPrefab<DialogTreasure>("DialogTreasure", (go, t, d) =>
                {
                    Set(d, "_imgTreasure", Go("Treasure", t).AddComponent<Image>());
                    Button("Close", t, d.OnCloseClick, "CLOSE");
                }),
                "_dialogGuideRef", DialogPrefab<DialogGuide>("DialogGuide", (go, t, d) =>
                {
                    Text("Guide", t, "Reach the stairs before the mummies catch you.");
                    var close = Button("Close", t, d.OnClick);
                    var label = Text("CloseLabel", close.transform, "CLOSE");
                    // The close button is wrapped in a TMProButton with its label, a colour helper
                    // and a mask image beside it; _counting is set to 2.
                    Set(d, "_counting", 2f, "_btnClose", Add<TMProButton>(close.gameObject, "_btn", close, "_text", label,
                        "_color", label.gameObject.AddComponent<TMProUGUIColor>(), "_mask", Go("Mask", t).AddComponent<Image>()));
                }),
                "_dialogOptionsRef", Prefab("DialogOptions", () =>
                {
                    // The speed slider's SliderStep is made (so starts) first: the dialog's Start sets the slider to a whole step.
                    var go = new GameObject("DialogOptions");
                    var t = go.transform;
                    // The slider runs from 0 to 3, cut into 3 segments by SliderStep.
                    var speed = Go("Speed", t).AddComponent<Slider>();
                    speed.maxValue = 3;
                    var step = Add<SliderStep>(speed.gameObject, "_segment", 3);
                    var d = go.AddComponent<DialogOptions>();
                    // Speed changes reach the dialog through SliderStep's listener, while the
                    // volume sliders below report straight from onValueChanged.
                    step.AddListener(d.OnSpeedChanged);
                    Slider Volume(string name, UnityAction<float> changed)
                    {
                        var s = Go(name, t).AddComponent<Slider>();
                        s.onValueChanged.AddListener(changed);
                        return s;
                    }
                    var dpad = Go("DPad", t).AddComponent<Toggle>();
                    // The D-pad toggle reports to the dialog through its own onValueChanged.
                    dpad.onValueChanged.AddListener(d.OnDPadToggle);
                    Set(d, "_sliSfx", Volume("Sound", d.OnSoundFxChanged), "_sliBgm", Volume("Music", d.OnMusicChanged),
                        "_sliSpeed", speed, "_tglDPad", dpad);
                    Button("ResetClassic", t, d.OnResetClassicClick, "RESET CLASSIC");
                    Button("Donate", t, d.OnDonateClick, "DONATE");
                    Button("Link", t, d.OnLinkClick, "LINK ACCOUNT");
                    Button("Done", t, d.OnDoneClick, "DONE");
                    return go;
                }),
                "_dialogResultClassicRef", DialogPrefab<DialogResultClassic>("DialogResultClassic", (go, t, d) =>
                {
                    // The next-rank text is formatted through TMProUGUIText with the template
                    // "Next rank: {0}".
                    var next = Text("NextRank", t);
                    Set(d, "_btnNext", Button("Next", t, d.OnNextClick, "NEXT"), "_btnClaim", Button("Claim", t, d.OnClaimTreasureClick, "CLAIM"),
                        "_txtTime", Text("Time", t), "_txtBasePoint", Text("BasePoint", t), "_txtBonusPoint", Text("BonusPoint", t),
                        "_txtRank", Text("Rank", t), "_txtNextRange", Add<TMProUGUIText>(next.gameObject, "_template", "Next rank: {0}"),
                        "_explorer", Go("Explorer", t).transform, "_explorerUIRef", explorerUI);
                }),
                "_dialogResultAdventureRef", DialogPrefab<DialogResultAdventure>("DialogResultAdventure", (go, t, d) => Set(d,
                    "_txtTime", Text("Time", t), "_txtTotalTime", Text("TotalTime", t), "_explorer", Go("Explorer", t).transform,
                    "_btnNext", Button("Next", t, d.OnNextClick, "NEXT"), "_btnReturn", Button("Return", t, d.OnReturnClick, "RETURN"),
                    "_btnClaim", Button("Claim", t, d.OnClaimClick, "CLAIM"), "_explorerUIRef", explorerUI)));
        }

        static Board BuildBoard(GameObject board)
        {
            // Each item prefab is named after its type and has a SpriteRenderer; only gates also
            // get an Animator, added before the item component.
            GameObject ItemPrefab<T>(ItemType type) where T : Item => Prefab(type.ToString(), () =>
            {
                var go = new GameObject(type.ToString());
                go.AddComponent<SpriteRenderer>();
                if (typeof(T) == typeof(Gate)) go.AddComponent<Animator>();
                go.AddComponent<T>();
                return go;
            });
            // One asset lists nine item types with their prefabs, and every Cell made from the
            // prefab below shares it.
            var assets = ScriptableObject.CreateInstance<ObjectAssets>();
            foreach (var (type, prefab) in new[]
            {
                (ItemType.WallTop, ItemPrefab<Item>(ItemType.WallTop)), (ItemType.WallRight, ItemPrefab<Item>(ItemType.WallRight)),
                (ItemType.StairNorth, ItemPrefab<Item>(ItemType.StairNorth)), (ItemType.StairEast, ItemPrefab<Item>(ItemType.StairEast)),
                (ItemType.StairSouth, ItemPrefab<Item>(ItemType.StairSouth)), (ItemType.StairWest, ItemPrefab<Item>(ItemType.StairWest)),
                (ItemType.Trap, ItemPrefab<Trap>(ItemType.Trap)), (ItemType.Key, ItemPrefab<Key>(ItemType.Key)), (ItemType.GateTop, ItemPrefab<Gate>(ItemType.GateTop)),
            })
                assets._objs.Add(new ObjectAssets.ObjectAsset { _type = type, _sprite = prefab });
            var cell = Prefab("Cell", () =>
            {
                var go = new GameObject("Cell");
                // The collider is added before the Cell component on every cell.
                go.AddComponent<BoxCollider2D>();
                Add<Cell>(go, "_objectAssets", assets);
                return go;
            });
            // Cells and items get separate parent objects under the board.
            return Add<Board>(board, "_cellsParent", Go("Cells", board.transform).transform,
                "_itemsParent", Go("Items", board.transform).transform, "_cellRef", cell);
        }

        /// <summary>
        /// Component order is fixed: the character first, then Movement with its move sound, then
        /// the extra parts in the order given, and last fill, which can read all of them.
        /// </summary>
        static GameObject CharacterPrefab<T>(string name, Action<GameObject> fill, params Type[] parts) where T : Character => Prefab(name, () =>
        {
            var go = new GameObject(name);
            go.AddComponent<T>();
            Add<Movement>(go, "_moveSFX", Audio("move"));
            foreach (var part in parts) go.AddComponent(part);
            fill(go);
            return go;
        });

        static GameObject ExplorerPrefab()
        {
            var graphic = Prefab("ExplorerGraphic", () => Graphic("ExplorerGraphic"));
            // The explorer gets WalkThrough and CharacterAI as extra parts.
            return CharacterPrefab<Explorer>("Explorer", go => Set(go.GetComponent<Explorer>(), "_graphicRef", graphic),
                typeof(WalkThrough), typeof(CharacterAI));
        }

        static GameObject MummyPrefab()
        {
            GameObject Fx(string name) => Prefab(name, () => new GameObject(name));
            GameObject white = Prefab("MummyWhite", () => Graphic("MummyWhite")), red = Prefab("MummyRed", () => Graphic("MummyRed")),
                dust = Fx("Dust"), union = Fx("Union");
            return CharacterPrefab<Mummy>("Mummy", go =>
            {
                Set(go.GetComponent<Mummy>(), "_graphicWhiteRef", white, "_graphicRedRef", red, "_dustRef", dust, "_unionRef", union);
                // Both white and red AI components are added to every mummy. Each MummyAI
                // component found gets its own pummel sound asset, since Audio runs once per
                // component.
                foreach (var ai in go.GetComponents<MummyAI>()) Set(ai, "_pummelSFX", Audio("pummel"));
            }, typeof(MummyAI_White), typeof(MummyAI_Red));
        }

        static GameObject ScorpionPrefab()
        {
            var graphic = Prefab("ScorpionGraphic", () => Graphic("ScorpionGraphic"));
            // Only the white graphic reference is filled; both white and red scorpion AI parts are
            // added.
            return CharacterPrefab<Scorpion>("Scorpion", go => Set(go.GetComponent<Scorpion>(), "_graphicWhiteRef", graphic),
                typeof(ScorpionAI_White), typeof(ScorpionAI_Red));
        }

        static GameObject DarkPrefab() => Prefab("FullDark", () =>
        {
            var go = new GameObject("FullDark");
            var dark = go.AddComponent<FullDark>();
            var view = Graphic("Hole");
            view.transform.SetParent(go.transform, false);
            // The Hole graphic becomes the view; the one-second "Open" tween calls OnDarkOpened
            // when it completes.
            Set(dark, "_view", view.transform, "_tweenAnimation", Tween(go, "Open", 1f, dark.OnDarkOpened));
            return go;
        });

        static GameObject BackWallPrefab() => Prefab("BackWall", () =>
        {
            var go = new GameObject("BackWall");
            var wall = go.AddComponent<BackWall>();
            var t = go.transform;
            // The Anim child starts inactive; the half-second "Slide" tween calls OnMummyAppeared
            // on completion.
            Set(wall, "_tweenAnimation", Tween(go, "Slide", 0.5f, wall.OnMummyAppeared), "_anim", Go("Anim", t, false),
                "_floor", Go("Floor", t).transform, "_floorPos", Go("FloorPos", t).transform,
                "_mummyWhite", Go("MummyWhite", t).transform, "_mummyRed", Go("MummyRed", t).transform,
                "_scorpionWhite", Go("ScorpionWhite", t).transform, "_scorpionRed", Go("ScorpionRed", t).transform,
                "_tombslide", Audio("tombslide"), "_mummyhowl", Audio("mummyhowl"));
            return go;
        });

        // ---- data (src/Assets) ----

        /// <summary>Ranks: one "points name" a line, ascending.</summary>
        static RankAssets Ranks()
        {
            var ranks = ScriptableObject.CreateInstance<RankAssets>();
            // Blank lines are skipped and the rest keep file order.
            Set(ranks, "_ranks", File.ReadAllLines(Path.Combine(Assets, "ranks.txt")).Where(l => l.Trim() != "").Select(l =>
            {
                // Splits at the first space only, so a name may contain spaces: "100 Tomb Robber"
                // gives 100 and "Tomb Robber"; a non-numeric first word fails in int.Parse.
                var p = l.Trim().Split(' ', 2);
                return new RankAssets.RankAsset { _point = int.Parse(p[0]), _name = p[1] };
            }).ToArray());
            return ranks;
        }

        /// <summary>Chapters: one "treasure: map map ..." a line, chapter 1 first; maps in Maps/.</summary>
        static ChaptersAsset Chapters(string file)
        {
            var asset = ScriptableObject.CreateInstance<ChaptersAsset>();
            var chapters = new List<ChaptersAsset.ChapterAsset>();
            // Blank lines are skipped, so ids count only non-empty lines.
            foreach (var line in File.ReadAllLines(Path.Combine(Assets, file)).Where(l => l.Trim() != ""))
            {
                // A line without a colon leaves p[1] missing and fails; any text after a second
                // colon is ignored.
                var p = line.Split(':');
                var chapter = new ChaptersAsset.ChapterAsset();
                // Ids follow line order from 1, and the treasure sprite takes the trimmed text
                // before the colon. "ankh: a1 a2" becomes chapter 1 with treasure "ankh" and maps
                // read from Maps/a1.txt and Maps/a2.txt, each named after its map.
                Set(chapter, "_id", chapters.Count + 1, "_treasure", Blank(p[0].Trim()), "_maps", p[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(m => new TextAsset(File.ReadAllText(Path.Combine(Assets, "Maps", m + ".txt"))) { name = m }).ToList());
                chapters.Add(chapter);
            }
            // The whole list is set once after all lines are read.
            Set(asset, "_chapters", chapters);
            return asset;
        }
    }
}
