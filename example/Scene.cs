// The game's scene, built in code as the Unity scene held it: objects, names, tags, components, wired public
// fields, inspector data and blank art. No game logic: what happens is done by the game's own classes.
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Cubiq {
    // A UI button's click wiring (Unity's Button.onClick): `press` calls the method on this object's behaviours
    // or on the target's.
    public class ButtonTarget : MonoBehaviour {
        /// <summary>
        /// When left null, Commands.Call uses the button's own object as the owner.
        /// </summary>
        public GameObject target;
    }

    public static class Scene {
        /// <summary>
        /// There are ten themes, one background prefab each, also used as the cube-set sprite names
        /// in Menu. StageNames has eleven entries, one per stage cube 0 to 10 built in Menu.
        /// </summary>
        public static readonly string[] Themes = { "chemistry", "animals", "weapons", "mushrooms", "bugs", "space", "undersea", "dice", "hearts", "shapes" };
        public static readonly string[] StageNames = { "Tutorial", "Chemistry", "Animals", "Weapons", "Mushrooms", "Bugs", "Space", "Undersea", "Dice", "Hearts", "Shapes" };
        /// <summary>
        /// Loaded in this order into main.soundFx by Prefabs, so each name's position is its index
        /// in that array.
        /// </summary>
        static readonly string[] Sfx = { "tick", "turn", "combo", "double combo", "triple combo", "quad combo", "monster combo",
            "meter full", "whoosh", "cube land", "win", "whoosh back", "swoosh", "coin", "explosion", "menu up", "nuke",
            "play", "chime", "pop", "panic beep", "final score", "firework 1", "firework 2", "firework 3" };
        /// <summary>
        /// These child names are given to every wall cube and splash cube. On splash cubes the
        /// order also decides which field each face fills.
        /// </summary>
        static readonly string[] Faces = { "upPlane", "downPlane", "leftPlane", "rightPlane", "backPlane", "frontPlane" };
        // the cube wall: 5 x 5 cells 1.1 apart left of the playfield's origin, bottom row 0.5 above it (fixHud moves
        // the playfield for landscape screens)
        const float Cell = 1.1f, Left = -4.4f, Bottom = 0.5f;

        /// <summary>
        /// Shared between builders. Objects sets prefabs before anything calls Prefab or Theme, and
        /// Playfield sets field before Hud hands it to fixHud.
        /// </summary>
        static Transform prefabs, field;

        public static void Build() {
            // Objects is passed as a delegate, so the scene is built when Host.LoadScene calls it,
            // after Host.Reset.
            Host.Reset();
            Host.LoadScene(Objects);
        }

        // ---- helpers -------------------------------------------------------------------------------------

        static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true) {
            GameObject go = new GameObject(name);
            // SetParent with worldPositionStays false, so x, y, z are taken as local to the
            // parent.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            // The object is deactivated only after its creation.
            if (!active) go.SetActive(false);
            return go;
        }

        static T Add<T>(GameObject go) where T : Component {
            // An existing component is reused. Calling Rend twice on one object, as Obj and Mesh
            // can, keeps a single MeshRenderer.
            T c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        static Renderer Rend(GameObject go) { return Add<MeshRenderer>(go); }

        static Text Txt(string name, Transform parent, float x, float y, string text = "") {
            Text t = Go(name, parent, x, y).AddComponent<Text>();
            t.text = text;
            return t;
        }

        static TextMesh Mesh(string name, Transform parent, float x, float y, string text = "", bool active = true) {
            // The renderer is added before the TextMesh on the same object.
            GameObject go = Go(name, parent, x, y, 0, active);
            Rend(go);
            TextMesh t = go.AddComponent<TextMesh>();
            t.text = text;
            return t;
        }

        static Image Img(string name, Transform parent, float x = 0, float y = 0, string sprite = null) {
            Image i = Go(name, parent, x, y).AddComponent<Image>();
            // The sprite comes from Resources under "sprites/". A missing asset leaves the sprite
            // null.
            if (sprite != null) i.sprite = Art<Sprite>("sprites/" + sprite);
            return i;
        }

        // a UI button: `press` reaches the target's methods through it
        static GameObject Btn(string name, Transform parent, float x, float y, GameObject target, string label = null) {
            GameObject go = Go(name, parent, x, y);
            // The Image stands for the clickable button graphic that scripts such as inventory
            // read back through GetComponent.
            go.AddComponent<Image>();
            go.AddComponent<ButtonTarget>().target = target;
            // The label is a child named "<name> label", so it never matches the button's own name
            // when Commands looks it up.
            if (label != null) Txt(name + " label", go.transform, 0, 0, label);
            return go;
        }

        // a touchable 3D object with a label
        static GameObject Obj(string name, Transform parent, float x, float y, string label = null, bool active = true) {
            GameObject go = Go(name, parent, x, y, 0, active);
            Rend(go);
            // The label TextMesh sits on the object itself; enterName and bgDynamic read it back
            // with GetComponent.
            if (label != null) go.AddComponent<TextMesh>().text = label;
            return go;
        }

        /// <summary>
        /// Resources.Load returns null for an absent asset, which leaves the field null.
        /// </summary>
        static T Art<T>(string path) where T : Object { return Resources.Load<T>(path); }
        static AudioClip Clip(string name) { return Art<AudioClip>("sfx/" + name); }

        static T[] Arts<T>(string folder, params string[] names) where T : Object {
            T[] arts = new T[names.Length];
            // The array order follows the names. Arts<Sprite>("sprites", "auto off", "auto on")
            // gives [0] off and [1] on.
            for (int i = 0; i < names.Length; i++) arts[i] = Art<T>(folder + "/" + names[i]);
            return arts;
        }

        static T[] Each<T>(int count, System.Func<int, T> make) {
            T[] items = new T[count];
            // make runs for indices 0 to count - 1 in order, so objects are created, and found, in
            // that order.
            for (int i = 0; i < count; i++) items[i] = make(i);
            return items;
        }

        // an object the game instantiates: kept under the inactive "prefabs" holder, so it never runs itself
        static GameObject Prefab(string name) { return Go(name, prefabs); }

        static GameObject Effect(string name) {
            GameObject go = Prefab(name);
            // The effect gets a destroy component with destroyTime 2.
            go.AddComponent<ParticleSystem>();
            go.AddComponent<destroy>().destroyTime = 2;
            return go;
        }

        static SpriteFont Font(string name, Transform parent, float x, float y) {
            GameObject go = Go(name, parent, x, y);
            Rend(go);
            return go.AddComponent<SpriteFont>();
        }

        // ---- the scene -----------------------------------------------------------------------------------

        static void Objects() {
            // The prefabs holder is inactive and sits 100 below the origin. It is created before
            // any builder that parents under it.
            prefabs = Go("prefabs", null, 0, -100, 0, false).transform;
            Go("audio").AddComponent<audiosettings>();
            GameObject music = Go("music");
            // The music object is tagged "music" and its AudioSource loops.
            music.tag = "music";
            music.AddComponent<AudioSource>().loop = true;

            // mainScript first: its Awake and Start come before the others'
            mainScript main = Go("main").AddComponent<mainScript>();
            main.musicVolume = 50;
            main.soundFXVolume = 40;
            GameObject services = Go("services");
            services.AddComponent<StatTracker>();
            services.AddComponent<Achievements>();
            services.AddComponent<AnalyticsHelper>();
            RefreshTestCS version = Go("version").AddComponent<RefreshTestCS>();
            version.buildName = "Cubiq";
            version.versionNumber = 1;

            // The play camera is tagged MainCamera, which is what Commands.ScreenPoint projects
            // with. It is orthographic with size 6, so from y 2.7 it shows y from -3.3 to 8.7.
            Camera playCam = Go("play cam", null, 0, 2.7f, -10).AddComponent<Camera>();
            playCam.tag = "MainCamera";
            playCam.orthographic = true;
            playCam.orthographicSize = 6f;
            // Depth -1 against the menu camera's 1 makes the menu camera render after the play
            // camera.
            playCam.depth = -1;
            playCam.gameObject.AddComponent<disableCam>()._mainScrpt = main;
            Camera menuCam = Go("menu cam", null, 0, 0, -10).AddComponent<Camera>();
            menuCam.orthographic = true;
            menuCam.orthographicSize = 5f;
            menuCam.depth = 1;
            menuCam.gameObject.AddComponent<disableCam>()._mainScrpt = main;
            fixRatioCam ratio = menuCam.gameObject.AddComponent<fixRatioCam>();
            ratio.thisCam = menuCam;
            // The menu camera's ratio script is given a size of 5.5.
            ratio.camsize = 5.5f;

            // The order matters. Playfield sets field for Hud. Hud creates back2menuScrpt, which
            // Menu wires. Hud creates buffIconImages, whose slots 2 and 3 GetReady fills. GameOver
            // creates gameOverGO, whose Continue button Panels retargets. prefabs already exists
            // for Prefabs and the themes.
            Playfield(main);
            Hud(main);
            Menu(main, playCam, menuCam);
            GetReady(main);
            GameOver(main);
            Panels(main);
            Loot(main);
            Prefabs(main);
            foreach (string theme in Themes) Theme(theme);
        }

        static void Playfield(mainScript main) {
            field = Go("playfield", null, 2.2f).transform;
            main.cubiMat = Art<Material>("materials/cubes");
            main.cubiArray = new GameObject[25];
            for (int row = 0; row < 5; row++) {
                for (int col = 0; col < 5; col++) {
                    // n = row * 5 + col indexes cubiArray. Row 0 col 0 is n 0 at x -4.4, y 4.9
                    // (0.5 + 4 * 1.1). Row 4 col 4 is n 24 at x 0, y 0.5. Row 0 is therefore the
                    // top row.
                    int n = row * 5 + col;
                    float x = Left + col * Cell, y = Bottom + (4 - row) * Cell;
                    GameObject grid = Go("grid " + (row + 1) + " " + (col + 1), field, x, y);
                    grid.tag = "grid";
                    gridScript cell = grid.AddComponent<gridScript>();
                    // horizontal holds the 1-based row and vertical the 1-based column, which
                    // Commands.Wall reads back.
                    cell.horizontal = row + 1;
                    cell.vertical = col + 1;
                    BoxCollider trigger = grid.AddComponent<BoxCollider>();
                    trigger.isTrigger = true;
                    // The cell is a small 0.5 trigger, while each cube, placed at the same point,
                    // has a full unit collider.
                    trigger.size = new Vector3(0.5f, 0.5f, 0.5f);

                    GameObject cubi = Go("cubi " + n, field, x, y);
                    cubi.tag = "cubi";
                    cubi.AddComponent<BoxCollider>().size = Vector3.one;
                    // column is 1-based like the grid's vertical.
                    cubi.AddComponent<cubeScript>().column = col + 1;
                    // All six faces share the one cube material.
                    foreach (string face in Faces) Rend(Go(face, cubi.transform)).sharedMaterial = main.cubiMat;
                    main.cubiArray[n] = cubi;
                }
            }
        }

        static void Hud(mainScript main) {
            GameObject hud = Go("hud", null, 0, 0, -1);
            Transform h = hud.transform;
            fixHud fix = hud.AddComponent<fixHud>();
            fix.rightHudPieces = Go("right hud", h, 2.5f, 7).transform;
            fix.playfield = field;
            // The time and moves texts start at "120" and the score text at "0 PTS".
            main.timeMesh = Txt("time UI", h, -2.5f, 8, "120");
            main.movesMesh = Txt("moves UI", h, 2.5f, 8, "120");
            main.scoreMesh = Txt("score UI", h, 0, 8, "0 PTS");
            Txt("level UI", h, 0, 8.5f);
            main.stagenumber = Txt("stage number", h, -2.5f, 8.5f);
            main.stagenaam = Txt("stage name", h, 2.5f, 8.5f);
            main.doublertimeUI = Txt("doubler time", h, -1.5f, 7.4f);
            main.comboText = Txt("combo text", h, 0, 6);
            main.bonusSecs = Mesh("bonus secs", h, -2.5f, 7.4f);
            Transform cuboBox = Go("cubo box", h, -2.5f, 0).transform;
            Img("cubo icon", cuboBox, -0.5f, -2.8f, "cubo");
            main.cuboAmount = Font("cubo amount", cuboBox, 0, -2.8f);
            // The four buff sprites are ordered doubler on, doubler off, tripler on, tripler off.
            main.buffIconsSprites = Arts<Sprite>("sprites", "doubler on", "doubler off", "tripler on", "tripler off");
            // Slots 2 and 3 stay null until GetReady adds the get-ready copies of the two icons.
            main.buffIconImages = new Image[] { Img("doubler icon", h, -2, 7.4f), Img("tripler icon", h, -1, 7.4f), null, null };
            main.meterMat = Art<Material>("materials/meters");
            Transform meters = Go("meters", h, 0, 6.8f).transform;
            main.cubeSideMeters = new Renderer[6];
            main.meterBG = new Renderer[6];
            main.ringparticles = new ParticleSystem[6];
            // Six meters sit one unit apart, at x -2.5 to 2.5 under "meters". Each has a
            // background, a meter child sharing meterMat, and an inactive ring particle system.
            for (int i = 0; i < 6; i++) {
                GameObject bg = Go("meter bg " + i, meters, -2.5f + i, 0);
                main.meterBG[i] = Rend(bg);
                main.cubeSideMeters[i] = Rend(Go("meter " + i, bg.transform));
                main.cubeSideMeters[i].sharedMaterial = main.meterMat;
                main.ringparticles[i] = Go("ring " + i, bg.transform, 0, 0, 0, false).AddComponent<ParticleSystem>();
            }
            main.wobbleTarget = Go("wobble", h, 0, 6.8f);
            GameObject levelUp = Go("level up particles", null, 2.5f, 3.6f, -1.4f);
            main.levelupParticles = new ParticleSystem[] { levelUp.AddComponent<ParticleSystem>() };
            // fixRotation is given x 270 for the level-up particles.
            levelUp.AddComponent<fixRotation>()._fixedEulerAngles = new Vector3(270, 0, 0);
            // The screen wipe and black screen start inactive, centred on the play camera's y of
            // 2.7.
            main.screenWipe = Go("screen wipe", null, 0, 2.7f, -5, false);
            main.blackscreen = Go("black screen", null, 0, 2.7f, -5, false);
            // The theme holder is placed far away at 99, 99, 99.
            main.themeHolder = Go("theme holder", null, 99, 99, 99).transform;
            main.checkerBoardMat = Art<Material>("materials/checkerboard");

            GameObject back = Obj("back cube", null, 2.9f, -7, "Menu");
            // The back cube carries the "Menu" label and is rotated 270 about x.
            back.transform.eulerAngles = new Vector3(270, 0, 0);
            back2menu b2m = back.AddComponent<back2menu>();
            b2m._mainScrpt = main;
            main.back2menuScrpt = b2m;

            GameObject bar = Go("inventory", null, 0, -1.8f, -1);
            inventory inv = bar.AddComponent<inventory>();
            // Both inventory buttons target the bar itself, so "press Bomb <method>" searches the
            // inventory component's public methods.
            inv.bombImage = Btn("Bomb", bar.transform, -1, 0, bar).GetComponent<Image>();
            inv.nukeImage = Btn("Nuke", bar.transform, 1, 0, bar).GetComponent<Image>();
            inv.bombSprites = Arts<Sprite>("sprites", "bomb empty", "bomb");
            inv.nukeSprites = Arts<Sprite>("sprites", "nuke empty", "nuke");
            inv.bombAmountText = Txt("bomb amount", bar.transform, -0.5f, 0);
            inv.nukeAmountText = Txt("nuke amount", bar.transform, 1.5f, 0);

            tutorial tut = Go("tutorial", null, 0, 5.8f, -2).AddComponent<tutorial>();
            string[] steps = {
                "Swipe a cube to turn it and show another colour.",
                "Three or more cubes of the same colour in a row or column burst.",
                "Bursting cubes fill the meter of their colour. Fill all six meters to finish the stage!",
                "Your turn! Fill the meters before the time or the moves run out." };
            // Each step is a Text child of the tutorial object at its origin, created in step
            // order.
            tut.steps = Each(steps.Length, i => Txt("tutorial step " + (i + 1), tut.transform, 0, 0, steps[i]).gameObject);
            main.tutScrpt = tut;
        }

        static void GetReady(mainScript main) {
            // The get-ready background starts inactive at z 2, behind the HUD.
            GameObject bg = Go("getready bg", null, 0, 2.7f, 2, false);
            Rend(bg);
            main.getreadyBG = bg;
            main.getready = Mesh("get ready", bg.transform, 0, 5, "Get Ready!");
            // The info panel starts at y 14, above the play camera's top edge of 8.7.
            Transform info = Go("info panel", null, 0, 14, -3).transform;
            main.stageComplete_mesh = Mesh("stage title", info, 0, 0.8f);
            main.nextStageMesh = Mesh("next stage", info, 0, 0.4f);
            main.bonus = Mesh("bonus", info, 0, 0);
            main.bonus2 = Mesh("bonus2", info, 0, -0.4f);
            main.totalPoints = Mesh("total points", info, 0, -0.8f);
            main.getReadyCuboText = Mesh("getready cubos", info, 1.5f, -1.2f);
            main.chestMat = Art<Material>("materials/chest");
            // Two chest objects share one material, applied on the following line.
            main.chestObjects = new GameObject[] { Obj("reward chest", info, 0, -1.6f), Obj("reward chests", info, 0, -1.6f) };
            foreach (GameObject chest in main.chestObjects) chest.GetComponent<Renderer>().sharedMaterial = main.chestMat;
            main.getReadyDoublerTimeText = Txt("getready doubler time", bg.transform, -1.5f, 3.4f);
            main.buffIconImages[2] = Img("getready doubler icon", bg.transform, -2, 3.4f);
            main.buffIconImages[3] = Img("getready tripler icon", bg.transform, -1, 3.4f);

            // boosters, index as boosterSelect has them: 0 XP, 1 moves, 2 time, 3 cubos
            // the selector stays up (the stage select resets it); its buttons show on the get-ready screen
            boosterSelect select = Go("booster select").AddComponent<boosterSelect>();
            // Every booster and auto button targets the selector object, so press reaches
            // boosterSelect. For i 0 to 3, the buttons sit at x -1.5, -0.5, 0.5 and 1.5, the auto
            // toggles 0.6 lower, and the amounts 0.2 to the right and 0.3 up.
            GameObject boosters = Go("boosters", bg.transform, 0, -2), sel = select.gameObject;
            string[] kinds = { "XP", "Moves", "Time", "Cubos" };
            select.myButtons = Each(4, i => Btn(kinds[i] + " Booster", boosters.transform, -1.5f + i, 0, sel).GetComponent<Image>());
            select.myToggles = Each(4, i => Btn(kinds[i] + " Auto", boosters.transform, -1.5f + i, -0.6f, sel).GetComponent<Image>());
            select.boosterAmountsTextmesh = Each(4, i => Mesh(kinds[i] + " amount", boosters.transform, -1.3f + i, 0.3f));
            select.toggleStateSprites = Arts<Sprite>("sprites", "auto off", "auto on");
            // One auto flag per booster, all starting at 0.
            select.autoEnablers = new int[4];
            main.boosterSelector = select;
            main.getReadyObjects = new GameObject[] { boosters };

            // created after the stage select's Play: while both are up, "Play" finds the stage select's
            main.getready_playButton = Btn("Play", null, 1.5f, -1.2f, main.gameObject, "Play");
            // Named "Get Ready Back" so it never collides with the stage select's "Back".
            main.getready_backButton = Btn("Get Ready Back", null, -1.5f, -1.2f, main.gameObject, "Back");
        }

        static void GameOver(mainScript main) {
            Transform over = Go("game over", null, 0, 3, -3).transform;
            // The game-over objects are kept in this order. Index 2, the Continue button, has a
            // null target here and gets the ads object in Panels.
            main.gameOverGO = new GameObject[] {
                Mesh("Game Over", over, 0, 1.5f, "Game Over").gameObject,
                Mesh("Out Of Turns", over, 0, 0.8f, "No time or moves left").gameObject,
                Btn("Continue", over, 0, -1.2f, null, "Continue? Watch an ad"),
                Mesh("final score", over, 0, 0).gameObject };
            // All four start inactive, so Commands cannot find them until the game shows them.
            foreach (GameObject go in main.gameOverGO) go.SetActive(false);
        }

        static void Menu(mainScript main, Camera playCam, Camera menuCam) {
            GameObject menu = Go("menu", null, 0, 0, 1);
            Transform m = menu.transform;
            main.cubeMenu = menu;
            GameObject bigCube = Obj("big cube", m, 0, 1);
            GameObject logo = Obj("logo", m, 0, 0.95f, "Prisavia");
            GameObject shopLogo = Obj("shop logo", m, -2.5f, -3.5f);
            GameObject bg = Obj("menu bg", m, 0, 0, null);
            // The menu background is moved to z 5, behind the other menu objects.
            bg.transform.localPosition = new Vector3(0, 0, 5);
            bg.AddComponent<offSetter>().scrollSpeed = 0.5f;
            Obj("clouds", m, 0, 3, null).AddComponent<animateClouds>();
            backdropscript backdrop = Obj("backdrop", m, 0, -3).AddComponent<backdropscript>();
            backdrop.enemy = Go("enemy", m, 0, -4);

            GameObject newGameGO = Obj("New Game", m, 0, 1.6f, "New Game");
            newGame ng = newGameGO.AddComponent<newGame>();
            ng._mainScrpt = main;
            ng.playCam = playCam;
            ng.menuCam = menuCam;
            main.newGameScrpt = ng;
            GameObject resumeGO = Obj("Resume", m, 0, 0.8f, "Resume");
            resumegame resume = resumeGO.AddComponent<resumegame>();
            resume.playCam = playCam;
            resume.menuCam = menuCam;
            resume._mainScrpt = main;
            // Uses the back2menu that Hud created, and gives it both cameras too.
            resume.backCubeScrpt = main.back2menuScrpt;
            main.back2menuScrpt.playCam = playCam;
            main.back2menuScrpt.menuCam = menuCam;
            GameObject shopButton = Obj("Shop", m, 0, 0, "Shop");
            GameObject settings = Obj("Settings", m, 0, -0.8f, "Settings");
            GameObject achievements = Obj("Achievements", m, 0, -1.6f, "Achievements");
            GameObject credits = Obj("Credits", m, 0, -2.4f, "Credits");
            Obj("Send Feedback", m, 2, -3.5f, "Send Feedback").AddComponent<SendFeedback>();
            enterName name = Obj("player name", m, 0, 3.5f, "Enter Name").AddComponent<enterName>();
            // enterName reads the TextMesh that Obj created for its "Enter Name" label.
            name.nameText = name.GetComponent<TextMesh>();
            name.mainscrpt = main;

            splashIntro splash = Go("splash").AddComponent<splashIntro>();
            splash.prisaviaLogo = logo;
            splash.bigCube = bigCube;
            splash.shopLogoGO = shopLogo;
            // The splash buttons are ordered New Game, Resume, Shop, Settings, Achievements,
            // Credits.
            splash.cubeButtons = new GameObject[] { newGameGO, resumeGO, shopButton, settings, achievements, credits };
            splash.splashSounds = Arts<AudioClip>("sfx", "logo", "button drop", "sparkle", "big cube", "fade");
            splash.splashCam = menuCam;
            splash._mainScrpt = main;
            CubiDrop drop = Go("splash cubes", m, 0, 6).AddComponent<CubiDrop>();
            // One cube-set sprite per theme, in Themes order.
            Sprite[] cubeThemes = Arts<Sprite>("cubeSets", Themes);
            for (int i = 0; i < 8; i++) {
                // Eight cubes sit one unit apart from x -3.5 to 3.5, with y cycling 0, 1, 2 (i %
                // 3).
                SplashCubi c = Go("splash cubi " + i, drop.transform, -3.5f + i, i % 3).AddComponent<SplashCubi>();
                GameObject[] faces = Each(6, f => { GameObject face = Go(Faces[f], c.transform); Rend(face); return face; });
                // Face objects keep their plane names while the fields take them in the order
                // blue, red, green, orange, purple, yellow.
                c.blue = faces[0]; c.red = faces[1]; c.green = faces[2]; c.orange = faces[3]; c.purple = faces[4]; c.yellow = faces[5];
                c.cubeThemes = cubeThemes;
            }

            // the stage select, above the menu (the menu camera goes up to it)
            GameObject select = Go("level select", null, -15, 10, 0, false);
            ng.levelSelectText = select;
            ng.levelInfoText = Mesh("stage info", select.transform, 0, 2);
            ng.levelNames = StageNames;
            GameObject play = Obj("Play", select.transform, 0, -2, "Play");
            startLevel start = play.AddComponent<startLevel>();
            start.newGameScrpt = ng;
            ng.playbutton = play;
            ScrollRect strip = Go("stage strip", select.transform).AddComponent<ScrollRect>();
            ng.cubeScrollRect = strip;
            Transform content = Go("stage content", strip.transform).transform;
            // Eleven stage cubes are built, three units apart (x 0 to 30), each with a chain at
            // the same spot. Only stage 0 starts unlocked.
            ng.lockedScrpt = new locked[11];
            for (int i = 0; i <= 10; i++) {
                Transform pivot = Go("stage " + i + " pivot", content, i * 3, 0).transform;
                GameObject cube = Obj("stage " + i, pivot, 0, 0);
                Obj("chain", pivot, 0, 0);
                locked l = cube.AddComponent<locked>();
                l.identifier = i;
                l.unlocked = i == 0;
                l.startlvlscrpt = start;
                ng.lockedScrpt[i] = l;
            }
            // Every lock refers to stage 0's cube transform.
            foreach (locked l in ng.lockedScrpt) l.cube1 = ng.lockedScrpt[0].transform;
            GameObject back = Obj("Back", null, 2.9f, -2.6f, "Back");
            // Moved to world z -9, one unit in front of the cameras at z -10.
            back.transform.position = new Vector3(2.9f, -2.6f, -9);
            startLevel backStart = back.AddComponent<startLevel>();
            backStart.newGameScrpt = ng;
            // back marks this startLevel as the Back button rather than Play.
            backStart.back = true;
            ng.backbutton = back;

            // shop
            GameObject shopGO = Go("shop");
            Shop shop = shopGO.AddComponent<Shop>();
            main.shopGO = shopGO;
            // Tapping the Shop cube reaches the shop through opentheShop.
            shopButton.AddComponent<opentheShop>().shopScrpt = shop;
            shop.CubeMenu = menu;
            shop.splashScrpt = splash;
            shop.mainScrpt = main;
            ShopUI(shop, main);

            // settings, seen by the main camera below the wall
            GameObject set = Go("settings panel", null, 0, -2, -1, false);
            // A ButtonTarget on the Settings cube points at the panel. "press Settings SetActive
            // true" then reaches the panel's GameObject and shows it.
            settings.AddComponent<ButtonTarget>().target = set;
            Btn("Close Settings", set.transform, 2.8f, 1, set, "Close");
            // Both sliders share the same zero and max marks, at x -2.3 and 1.9.
            Transform zero = Go("slider zero", set.transform, -2.3f, 0).transform, max = Go("slider max", set.transform, 1.9f, 0).transform;
            foreach (string n in new[] { "slider - music", "slider - fx" }) {
                GameObject s = Go(n, set.transform);
                // Each slider gets a 0.4 collider so it can be touched.
                s.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
                soundSliders slider = s.AddComponent<soundSliders>();
                slider.zero = zero;
                slider.max = max;
                slider.ourMainScript = main;
            }
            string[] labels = { "Music", "SFX" };
            for (int i = 0; i < 2; i++) {
                // The two mute toggles sit at y 0 and -0.8, with textures ordered muted, sound on.
                mute mt = Obj("Mute " + labels[i], set.transform, 2.5f, -0.8f * i).AddComponent<mute>();
                mt.audioLabel = labels[i];
                mt.state = Arts<Texture2D>("textures", "muted", "sound on");
                mt.amount = Mesh(labels[i] + " volume", set.transform, 2, -0.8f * i);
            }
            bgDynamic bgd = Obj("Background", set.transform, 0, -1.6f, "background: Dynamic").AddComponent<bgDynamic>();
            // bgDynamic reads the label TextMesh created by Obj.
            bgd.themeTextMesh = bgd.GetComponent<TextMesh>();
            bgd.splashScrpt = splash;

            // achievements
            GameObject ach = Go("achievements panel", null, 0, 10, 0, false);
            achievements.AddComponent<ButtonTarget>().target = ach;
            Btn("Close Achievements", ach.transform, 2.8f, 3, ach, "Close");
            achievement_UI aui = ach.AddComponent<achievement_UI>();
            aui.ach_completed = Txt("achievements completed", ach.transform, 0, 3);
            aui.ourScrollRect = Go("achievement list", ach.transform).AddComponent<ScrollRect>();
            aui.starSprites = Arts<Sprite>("sprites", "star off", "star on");
            GameObject entry = Go("achievement", aui.ourScrollRect.transform);
            // One entry template with three stars, an icon and three texts. achievement_UI gets it
            // as achievementGO.
            foreach (string n in new[] { "star1", "star2", "star3", "icon" }) Img(n, entry.transform, 0, 0, "star off");
            foreach (string n in new[] { "name", "description", "progress" }) Txt(n, entry.transform, 0, 0);
            aui.achievementGO = entry;

            // credits
            GameObject cred = Go("credits panel", null, 0, 10, 0, false);
            credits.AddComponent<ButtonTarget>().target = cred;
            Btn("Close Credits", cred.transform, 2.8f, 3, cred, "Close");
            Credits_UI cui = cred.AddComponent<Credits_UI>();
            cui.ourScrollRect = Go("credits scroll", cred.transform).AddComponent<ScrollRect>();
            // Static credits text placed in the credits scroll view.
            Txt("credits text", cui.ourScrollRect.transform, 0, 0, "Cubiq\nA game by Prisavia\nDesign, code, art and sound: the Cubiq team\nThanks for playing!");
            Btn("Credits Link", cred.transform, 0, -3, cred, "prisavia.com");
        }

        /// <summary>
        /// The columns are unboxed by exact type in ShopUI: amount and Cubo price must be int
        /// literals, the money price a float literal. Writing 0 instead of 0f, for example, would
        /// make the cast fail.
        /// </summary>
        static readonly object[][] ShopItems = {
            // id, name, description, amount, Cubo price, money price
            new object[] { "ComboTimeBonus", "Combo Time Bonus", "Combos award extra seconds", 1, 5, 0f },
            new object[] { "ComboMoveBonus", "Combo Move Bonus", "Combos award an extra moves", 1, 5, 0f },
            new object[] { "ComboCuboBonus", "Combo Cubo Bonus", "Chance for combos to award Cubos", 1, 10, 0f },
            new object[] { "ComboXPBonus", "Combo XP Bonus", "Combos award extra XP", 1, 10, 0f },
            new object[] { "Bomb", "Bomb", "Destroys a cube and all adjacent cubes", 1, 100, 0f },
            new object[] { "Nuke", "Nuke", "Destroys all cubes on screen", 1, 250, 0f },
            new object[] { "Doubler1Hour", "1-Hour Doubler", "Doubles all Cubos, XP, Time, and Moves earned for 1 hour", 1, 500, 0f },
            new object[] { "Doubler6Hours", "6-Hour Doubler", "Doubles all Cubos, XP, Time, and Moves earned for 6 hours", 1, 2000, 0f },
            new object[] { "Doubler24Hours", "24-Hour Doubler", "Doubles all Cubos, XP, Time, and Moves earned for 24-hours", 1, 5000, 0f },
            new object[] { "AdCubos", "10 Free Cubos", "Watch an ad and get 10 Cubos", 10, 0, 0f },
            new object[] { "Tripler", "Tripler", "Triples everything earned", 1, 0, 2.99f },
            new object[] { "Cubo2000Pack", "Cubo 2000 Pack", "Pack of 2000 Cubos", 2000, 0, 0.99f },
            new object[] { "Cubo5000Pack", "Cubo 5000 Pack", "Pack of 5000 Cubos", 5000, 0, 1.99f },
            new object[] { "Cubo15000Pack", "Cubo 15000 Pack", "Pack of 15000 Cubos", 15000, 0, 4.99f },
        };

        static GameObject Card(string name, Transform parent, float x, float y, GameObject shop) {
            // A card is a button targeting the shop. Its child names are the ones ShopUI looks up
            // with transform.Find.
            GameObject card = Btn(name, parent, x, y, shop);
            Txt("item name", card.transform, 0, 0.3f);
            Txt("item price", card.transform, 0, -0.3f);
            Txt("item description", card.transform, 0, 0);
            Img("item image", card.transform, 0, 0.1f);
            Img("coin image", card.transform, -0.3f, -0.3f);
            return card;
        }

        static void ShopUI(Shop shop, mainScript main) {
            Transform s = shop.transform;
            // shopitems[i] and cards[i] come from the same ShopItems row i. Each icon is loaded
            // from "shop/" plus the id.
            shop.shopitems = Each(ShopItems.Length, i => {
                object[] d = ShopItems[i];
                Shop.itemClass item = new Shop.itemClass();
                item.itemID = (string)d[0];
                item.name = (string)d[1];
                item.description = (string)d[2];
                item.amount = (int)d[3];
                item.cuboCost = (int)d[4];
                item.moneyCost = (float)d[5];
                item.icon = Art<Sprite>("shop/" + item.itemID);
                return item;
            });
            // The currency icons are ordered cubo, dollar, store, gift, ad.
            shop.currencyIcons = Arts<Sprite>("sprites", "cubo", "dollar", "google play", "gift", "ad");
            GameObject ui = Go("shop UI", s, 0, 10, -2);
            shop.shopUI = ui;
            Obj("shop bg", ui.transform, 0, 0).AddComponent<ScrollBackground>().scrollDirection = new Vector2(1, 0);
            Btn("Close Shop", ui.transform, 2.8f, 4, shop.gameObject, "Close");
            shop.cuboDisplayAmountShop = Txt("shop cubos", ui.transform, -2.5f, 4);
            shop.cuboDisplayAmountGame = main.cuboAmount;
            GameObject grid = Go("card grid", ui.transform);
            // the grid's size: 3 cards across, 5 down, 1.5 apart (DynamicGridLayoutGroup fits its cells to it)
            grid.AddComponent<RectTransform>().sizeDelta = new Vector2(4.5f, 7.5f);
            grid.AddComponent<GridLayoutGroup>();
            // Column i % 3 and row i / 3 place the cards. i 0 is at (-1.5, 3), i 4 at (0, 1.5) and
            // i 13 at (0, -3), so the 14 items fit the 3 by 5 grid.
            shop.cards = Each(ShopItems.Length, i => Card("Shop Card " + i, grid.transform, -1.5f + i % 3 * 1.5f, 3 - i / 3 * 1.5f, shop.gameObject));
            // The dynamic layout is added after the cards exist, and the next lines read their
            // texts.
            DynamicGridLayoutGroup dyn = grid.AddComponent<DynamicGridLayoutGroup>();
            dyn.column = 3;
            dyn.row = 5;
            // These Find names must match the child names Card creates, or GetComponent is called
            // on null.
            dyn.itemNames = Each(shop.cards.Length, i => shop.cards[i].transform.Find("item name").GetComponent<Text>());
            dyn.itemPrices = Each(shop.cards.Length, i => shop.cards[i].transform.Find("item price").GetComponent<Text>());
            dyn.itemDescriptions = Each(shop.cards.Length, i => shop.cards[i].transform.Find("item description").GetComponent<Text>());
            shop.xReference = new Transform[] { grid.transform };

            GameObject box = Go("confirm box", s, 0, 10, -3);
            Text item = Txt("confirm item", box.transform, 0, 1), price = Txt("confirm price", box.transform, 0.3f, -0.5f);
            Text descr = Txt("confirm description", box.transform, 0, 0.4f);
            // Both slots of each confirm array hold the same Text.
            shop.confirmItem = new Text[] { item, item };
            shop.confirmPrice = new Text[] { price, price };
            shop.confirmdescription = new Text[] { descr, descr };
            Btn("Close Confirm", box.transform, 1.5f, 1, shop.gameObject, "Close");
            // The Buy button sits outside the box, and the box and the button are kept together in
            // confirmBoxItems.
            GameObject confirm = Btn("confirm Button", s, 0, 9.5f, shop.gameObject, "Buy");
            Img("coin image", confirm.transform, -0.3f, 0);
            shop.confirmBoxItems = new GameObject[] { box, confirm };

            GameObject popup = Go("cubo popup", s, 0, 10, -3);
            shop.cuboShopUI = popup;
            Txt("cubo popup text", popup.transform, 0, 1, "Not enough Cubos! Watch an ad for free Cubos.");
            GameObject adCard = Card("Cubo Card", popup.transform, 0, 0, shop.gameObject);
            shop.buyCuboCards = new GameObject[] { adCard };
            Image glow = Img("cubo card glow", adCard.transform);
            // LerpColor is given the glow Image on the same object.
            glow.gameObject.AddComponent<LerpColor>().image = glow;
            Btn("Close Popup", popup.transform, 1.5f, 1, shop.gameObject, "Close");
        }

        static void Panels(mainScript main) {
            GameObject quit = Go("quit box", null, 0, 0, -4, false);
            main.quitBox = quit;
            Mesh("quit question", quit.transform, 0, 0.5f, "Do you want to quit?");
            // Yes and No differ only in which quit flag is set.
            Obj("Yes", quit.transform, -1, -0.5f, "Yes").AddComponent<quit>().accept = true;
            Obj("No", quit.transform, 1, -0.5f, "No").AddComponent<quit>().decline = true;

            openStatusBox status = Go("status boxes", null, 0, 2.7f, -4).AddComponent<openStatusBox>();
            string[] kinds = { "Success", "Failure" };
            // Index 0 is the success box and 1 the failure box, both inactive. The default
            // messages and names use the same order.
            status.statusBoxes = Each(2, i => Go(kinds[i] + " Box", status.transform, 0, 0, 0, false));
            status.statusText = Each(2, i => Txt(kinds[i].ToLower() + " message", status.statusBoxes[i].transform, 0, 0));
            status.statusName = Each(2, i => Txt(kinds[i].ToLower() + " title", status.statusBoxes[i].transform, 0, 1));
            for (int i = 0; i < 2; i++) {
                status.statusBoxes[i].AddComponent<closeBox>();
                // Each OK button targets its own box, so press reaches that box's closeBox.
                Btn(kinds[i] + " OK", status.statusBoxes[i].transform, 0, -1, status.statusBoxes[i], "OK");
            }
            status.defaultmessages = new[] { "Your purchase was successful. Thank you!", "Something went wrong. Please try again later." };
            status.defaultnames = new[] { "Success!", "Oops!" };

            GameObject ads = Go("ads");
            UnityAdsHelper helper = ads.AddComponent<UnityAdsHelper>();
            GameObject retry = Go("Ad Retry Box", ads.transform, 0, 2.7f, -4, false);
            retry.AddComponent<closeBox>();
            Txt("ad retry message", retry.transform, 0, 0.5f, "The ad did not finish. Try again?");
            Btn("Retry Ad", retry.transform, -1, -0.5f, retry, "Retry");
            Btn("Close Ad Retry", retry.transform, 1, -0.5f, retry, "Close");
            helper.retryBox = retry;
            // The Continue button from GameOver now targets the ads object, whose UnityAdsHelper
            // is what press searches.
            main.gameOverGO[2].GetComponent<ButtonTarget>().target = ads;
        }

        static void Loot(mainScript main) {
            GameObject lootGO = Go("loot", null, 0, 2.7f, -3);
            lootSystem loot = lootGO.AddComponent<lootSystem>();
            main.lootSystemScript = loot;
            // The XP bar is a bare object at z 100.
            loot.xpBar = Go("xp bar", null, 0, 7.5f, 100);
            loot.rewardBag = Obj("reward bag", lootGO.transform, 0, 0, null, false);
            loot.bagAmountText = Txt("bag amount", loot.rewardBag.transform, 0, -1);
            loot.rewardChests = new FCMain[3];
            loot.rewardChestProps = new FCProp[3];
            loot.openChestScript = new openChest[3];
            for (int i = 0; i < 3; i++) {
                // Chest 1 is at x 0, chest 2 at -1.5 (1 * 3 - 4.5) and chest 3 at 1.5. All start
                // inactive.
                GameObject chest = Obj("chest " + (i + 1), lootGO.transform, i == 0 ? 0 : i * 3 - 4.5f, 0, null, false);
                loot.rewardChests[i] = chest.AddComponent<FCMain>();
                loot.rewardChestProps[i] = Go("chest " + (i + 1) + " prop", chest.transform, 0, 0.5f).AddComponent<FCProp>();
                openChest open = chest.AddComponent<openChest>();
                // Each openChest is paired with the FCMain on the same chest.
                open.FCMainScript = loot.rewardChests[i];
                open.amount_mesh = Txt("chest " + (i + 1) + " amount", chest.transform, 0, -1);
                open._mainscript = main;
                loot.openChestScript[i] = open;
            }
            string[] props = { "cubos", "doubler", "xp", "xp", "time booster", "moves booster", "xp booster", "cubo booster", "bomb", "nuke" };
            // Ten reward props under prefabs, in the props order. Indices 2 and 3 are both named
            // "loot xp".
            loot.rewardProps = Each(props.Length, i => { GameObject p = Prefab("loot " + props[i]); Rend(p); return p; });
        }

        static void Prefabs(mainScript main) {
            // soundFx follows the Sfx order, and songs are ordered menu, theme.
            main.soundFx = Each(Sfx.Length, i => Clip(Sfx[i]));
            main.songs = Arts<AudioClip>("songs", "menu", "theme");
            main.explotion = Effect("explosion");
            main.bombexplotion = Effect("bomb explosion");
            main.nukeexplotion = Effect("nuke explosion");
            // Four firework effects, named firework 1 to 4.
            main.fireworksparticle = Each(4, i => Effect("firework " + (i + 1)));
            main.comboFont = Each(2, i => {
                SpriteFont font = Font("combo font " + i, prefabs, 0, 0);
                // Each combo font is kept under prefabs, and its RisingText refers back to it.
                font.gameObject.AddComponent<RisingText>().sprFont = font;
                return font;
            });
        }

        // a theme background: static and dynamic parts, the dynamic one with its decoration behaviours
        static void Theme(string theme) {
            // The theme root is parented under the inactive prefabs holder, so its scripts do not
            // run here.
            GameObject root = Go(theme, prefabs);
            dynamicOrstaticBG bg = root.AddComponent<dynamicOrstaticBG>();
            bg.staticBG = Go("static bg", root.transform);
            // The static background's texture comes from "backgrounds/" plus the theme name.
            Rend(bg.staticBG).material.mainTexture = Art<Texture2D>("backgrounds/" + theme);
            GameObject dyn = Go("dynamic bg", root.transform);
            bg.dynamicBG = new GameObject[] { dyn };
            Transform d = dyn.transform;
            // Each of the ten theme names has a case that adds the dynamic part's behaviours and
            // the objects they are wired to.
            switch (theme) {
                case "chemistry":
                    Go("lab", d).AddComponent<ChemLab>().boilSound = Clip("boil");
                    break;
                case "animals":
                    GameObject leo = Go("leopard", d, -20, 0, 10);
                    leo.AddComponent<LeopardScript>().leoAnimator = leo.AddComponent<Animator>();
                    break;
                case "weapons":
                    Forge forge = Go("forge", d).AddComponent<Forge>();
                    forge.lightsource = Go("forge light", d).AddComponent<Light>();
                    forge.fireSound = Clip("fire");
                    forge.pumpSound = Clip("bellows");
                    forge.bellows = Go("bellows", d, 2, -1).transform;
                    break;
                case "mushrooms":
                    for (int i = 0; i < 3; i++) {
                        GameObject fly = Go("butterfly " + i, d, i * 2 - 2, i, 70);
                        fly.AddComponent<ButterflyScript>().butterAnim = fly.AddComponent<Animator>();
                    }
                    break;
                case "bugs":
                    SpiderScript spiders = Go("spiders", d).AddComponent<SpiderScript>();
                    // Seven spider sprites are shared by four spider images spaced two units
                    // apart.
                    spiders.spiderSprites = Each(7, i => Art<Sprite>("spiders/spider " + i));
                    spiders.spiderImages = Each(4, i => Img("spider " + i, d, -3 + i * 2, -6));
                    break;
                case "space":
                    SpaceScript space = Go("space", d).AddComponent<SpaceScript>();
                    space.nebulas = Each(3, i => { GameObject n = Go("nebula " + i, d, i * 3 - 3, 2, 50); Rend(n); return n; });
                    space.theHub = Go("hub", d);
                    space.hubAnimator = space.theHub.AddComponent<Animator>();
                    space.hubRenderer = Rend(space.theHub);
                    space.hubColors = new Color[] { new Color(0.8f, 0.9f, 1f, 1f), new Color(1f, 0.7f, 0.5f, 1f) };
                    space.bg = Rend(Go("stars", d, 0, 0, 60));
                    break;
                case "undersea":
                    Swim swim = Go("fish", d).AddComponent<Swim>();
                    swim.fish = Each(3, i => Go("fish school " + i, d, -3 + i * 3, i).AddComponent<ParticleSystem>());
                    break;
                case "dice":
                    GameObject die = Go("die", d, -2, 0, 5);
                    // The die's Rigidbody has gravity turned off.
                    die.AddComponent<Rigidbody>().useGravity = false;
                    die.AddComponent<Dice>().diceSound = Clip("dice");
                    Gambler gambler = Go("gambler", d, 2, -1).AddComponent<Gambler>();
                    gambler.hand1 = Go("hand", gambler.transform, 0.5f, 0.2f).transform;
                    break;
                case "hearts":
                    Hearts hearts = Go("hearts", d).AddComponent<Hearts>();
                    hearts.curtain = Each(2, i => Img("curtain " + i, d, i * 4 - 2, 0));
                    hearts.heartParticles = Each(2, i => { GameObject p = Go("heart particles " + i, d, i * 4 - 2, -3); p.AddComponent<ParticleSystem>(); return p; });
                    break;
                case "shapes":
                    WizSpawner wiz = Go("wizard spawner", d).AddComponent<WizSpawner>();
                    wiz.wizard = Go("wizard", d, 1, -1, 5, false);
                    Rend(wiz.wizard);
                    break;
            }
            // Registered only after its children are built, so the root handed to Host is
            // complete.
            Host.RegisterResource("prefabs/" + theme, root);
        }
    }
}
