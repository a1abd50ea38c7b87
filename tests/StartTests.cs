using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Cubiq.Tests {
    // Start-up and splash, stage select, get-ready screen, swipe and match.
    public class StartTests {
        static mainScript Main => mainScript.instance;

        [Fact]
        public void SplashShowsLogoThenMenuWithMusicAndTheme() {
            var player = new Player();
            string splash = player.Do("wait 2", "show");
            Assert.Contains("logo: Prisavia", splash);
            Assert.DoesNotContain("Shop: Shop", splash);
            Assert.DoesNotContain("New Game: New Game", splash);
            float cubeHigh = GameObject.Find("splash cubi 0").transform.position.y;

            string menu = player.Do("wait 40", "show");
            Assert.DoesNotContain("logo:", menu);
            Assert.Contains("Shop: Shop", menu);
            Assert.True(mainScript.instance.menu_AS.isPlaying);
            Assert.Equal(mainScript.instance.songs[0], mainScript.instance.menu_AS.clip);
            GameObject theme = Object.FindObjectsOfType<splashIntro>()[0].dynamicBG;
            Assert.True(theme.activeInHierarchy);
            Assert.Contains(theme.name.Replace("(Clone)", ""), Scene.Themes);
            // the splash cubes dropped down
            Assert.Equal(cubeHigh - 20f, GameObject.Find("splash cubi 0").transform.position.y, 2);
        }

        [Fact]
        public void TapSkipsTheSplashToTheMenu() {
            var player = new Player();
            // untouched, the menu comes after about 30 s
            string menu = player.Do("wait 1", "tap logo", "wait 13", "show");
            Assert.DoesNotContain("logo:", menu);
            Assert.Contains("Shop: Shop", menu);
            Assert.True(mainScript.instance.menu_AS.isPlaying);
        }

        [Fact]
        public void StageSelectSnapsShowsStagesAndStartsTheTutorial() {
            var player = new Player();
            string select = player.Do("wait 40", "tap New Game", "wait 4", "show");
            Assert.Contains("stage info: Tutorial", select);
            Assert.Contains("Play: Play", select);

            // a swipe moves the strip two stages on and it snaps there
            Assert.Contains("stage info: Stage 2: Animals", player.Do("swipe stage strip left", "wait 5", "show"));
            Assert.Equal(0.2f, Player.Find<ScrollRect>("stage strip").horizontalNormalizedPosition, 3);
            // the strip reaches its end
            Assert.Contains("stage info: Tutorial", player.Do("swipe stage strip right", "wait 5", "swipe stage strip right", "wait 5", "show"));

            // a locked stage shows grey, an unlocked one white
            Assert.Contains("stage info: Stage 2: Animals", player.Do("tap stage 2", "show"));
            Assert.Equal(Color.grey, Player.Find<Renderer>("stage info").material.color);
            Assert.Equal(Color.grey, Player.Find<Renderer>("Play").material.color);
            Assert.Contains("stage info: Stage 1: Chemistry", player.Do("tap stage 1", "show"));
            Assert.Equal(Color.white, Player.Find<Renderer>("stage info").material.color);
            Assert.Equal(Color.white, Player.Find<Renderer>("Play").material.color);

            // back to the menu
            string menu = player.Do("tap Back", "wait 6", "show");
            Assert.DoesNotContain("stage info:", menu);
            Assert.Contains("New Game: New Game", menu);
            Assert.Equal(0f, GameObject.Find("menu cam").transform.position.y, 3);

            // Play on stage 0 starts the tutorial
            string tutorial = player.Do("tap New Game", "wait 4", "tap stage 0", "tap Play", "wait 20", "show");
            Assert.Contains("stage name: Tutorial", tutorial);
            Assert.Contains("tutorial step", tutorial);
            Assert.True(Main.playingTut);
        }

        [Fact]
        public void GetReadyShowsTheStageThenPlayDropsTheCubesAndBackLeaves() {
            var player = GetReady(1);
            string ready = player.Show();
            foreach (string line in new[] { "get ready: Get Ready!", "stage title: Chemistry", "next stage: Next Stage: Chemistry: 1/10",
                    "stage number: 1 / 10", "bonus: Stages: 10", "bonus2: Match 10 cubes\\nto fill meters", "total points: Reward:",
                    "time UI: 120", "moves UI: 120", "XP amount: 0", "Time amount: 0", "Play label: Play", "Get Ready Back label: Back" }) {
                Assert.Contains(line, ready);
            }
            Assert.NotNull(GameObject.Find("reward chest"));
            Assert.NotNull(GameObject.Find("Moves Booster"));
            Assert.Equal(0, Filled(Cells()));

            // back leaves for the menu
            string menu = player.Do("press Get Ready Back stopPlay", "wait 10", "show");
            Assert.Contains("New Game: New Game", menu);
            Assert.False(Main.gameInProgress);
            Assert.True(Player.Find<Camera>("menu cam").depth > Player.Find<Camera>("play cam").depth);

            // again, and Play: the cubes drop and the time runs
            player.Do("tap New Game", "wait 4", "tap Play", "wait 15");
            Assert.Contains("get ready: Get Ready!", player.Show());
            string play = player.Do("press Play startPlay true", "wait 15", "show");
            Assert.DoesNotContain("get ready:", play);
            Assert.Equal(25, Filled(Cells()));
            int time = Shown(play, "time UI");
            Assert.InRange(time, 100, 119);
            Assert.InRange(Shown(player.Do("wait 5", "show"), "time UI"), time - 6, time - 4);
        }

        [Fact]
        public void SwipeTurnsACubeAndAMatchBurstsScoresFillsItsMeterAndCombos() {
            var player = Start(GetReady(5));
            var (swipe, _, k, colour, top) = player.Match().Value;
            Assert.True(top > 0, "the seed gives a match below the top row");
            GameObject above = GameObject.Find(Player.Wall(player.Show())[top - 1, k].cube);
            float aboveY = above.transform.position.y;
            int score = Main.score, time = Shown(player.Show(), "time UI");

            Assert.Contains("moves UI: 119", player.Do(swipe, "show"));
            string after = player.Do("wait 4", "show");
            Assert.True(Main.score >= score + 30);
            Assert.Contains("score UI: " + Main.score + " PTS", after);
            Assert.True(Meter(colour) > 0f);
            // the cubes above fell and new ones filled the wall
            Assert.True(above.transform.position.y < aboveY - 1f);
            Assert.Equal(25, Filled(Cells()));
            Assert.True(Shown(after, "time UI") < time - 3);

            // with the combo cheat the burst cubes come back as they were: they burst again, a combo
            player.Do("press main CheatInfiniteCombos");
            var combo = new Regex("combo text: [A-Za-z ]*[Cc]ombo!");
            player.Do(player.Match().Value.swipe);
            for (int i = 0; i < 50 && !combo.IsMatch(player.Show()); i++) player.Do("wait 0.1");
            Assert.Matches(combo, player.Show());
            Assert.True(StatTracker.combos >= 1);
            // and its speech
            Assert.Contains(GameObject.Find("cAudio Speech").GetComponents<AudioSource>(),
                s => s.isPlaying && System.Array.IndexOf(Main.soundFx, s.clip) >= 2 && System.Array.IndexOf(Main.soundFx, s.clip) <= 6);
        }

        [Fact]
        public void LockedStageRefusesPlayUntilUnlocked() {
            var player = new Player();
            string refused = player.Do("wait 40", "tap New Game", "wait 4", "tap stage 3", "tap Play", "wait 15", "show");
            Assert.Contains("stage info: Stage 3: Weapons", refused);
            Assert.DoesNotContain("get ready:", refused);
            Assert.False(Main.gameInProgress);

            player.Do("press main CheatUnlockAllStages", "wait 1", "tap stage 3");
            Assert.Equal(Color.white, Player.Find<Renderer>("stage info").material.color);
            string ready = player.Do("tap Play", "wait 15", "show");
            Assert.Contains("get ready: Get Ready!", ready);
            Assert.Contains("stage title: Weapons", ready);
        }

        [Fact]
        public void NoMoveForASwipeOnTheGetReadyScreenTooShortOrOffTheCubes() {
            var player = GetReady(3);
            GameObject cube = GameObject.Find("cubi 12");
            Quaternion turn = cube.transform.rotation;
            player.Do("swipe cubi 12 left", "wait 2");
            Assert.Equal(120, Main.moves);
            Assert.Equal(turn, cube.transform.rotation);

            Start(player);
            turn = cube.transform.rotation;
            // 5 pixels: not more than the game's threshold
            Vector3 p = Camera.main.WorldToScreenPoint(cube.transform.position);
            p.z = 0;
            Host.SetMouse(p, true, true, false);
            Host.Frame();
            Host.SetMouse(p + new Vector3(-5, 0, 0), true, false, false);
            Host.Frame();
            Host.SetMouse(p + new Vector3(-5, 0, 0), false, false, true);
            Host.Frame();
            string shown = player.Do("wait 1", "swipe score UI left", "wait 2", "show");
            Assert.Contains("moves UI: 120", shown);
            Assert.Equal(turn, cube.transform.rotation);
        }

        // ---- helpers: the wall as the player sees it -------------------------------------------------------

        // a new start of the game, seeded, on the get-ready screen of stage 1
        static Player GetReady(int seed) {
            var player = new Player();
            Host.Seed(seed);
            player.Do("wait 40", "tap New Game", "wait 4", "tap stage 1", "tap Play", "wait 15");
            return player;
        }

        // Play, and wait until the bursts of the first drop are over
        static Player Start(Player player) {
            player.Do("press Play startPlay true", "wait 15");
            for (int i = 0; i < 20 && !Main.canInteract; i++) player.Do("wait 1");
            return player;
        }

        static int Shown(string screen, string name) {
            return int.Parse(Regex.Match(screen, "^" + name + ": (\\d+)", RegexOptions.Multiline).Groups[1].Value);
        }

        static float Meter(int colour) {
            return GameObject.Find("meter " + colour).GetComponent<Renderer>().material.GetFloat("_ClippingAngle");
        }

        // the cube in each cell of the wall, row 0 on top
        static GameObject[,] Cells() {
            var cells = new GameObject[5, 5];
            foreach (GameObject c in GameObject.FindGameObjectsWithTag("cubi")) {
                for (int r = 0; r < 5; r++) {
                    for (int k = 0; k < 5; k++) {
                        if (Vector3.Distance(GameObject.Find("grid " + (r + 1) + " " + (k + 1)).transform.position, c.transform.position) < 0.3f) cells[r, k] = c;
                    }
                }
            }
            return cells;
        }

        static int Filled(GameObject[,] cells) {
            int n = 0;
            foreach (GameObject c in cells) if (c != null) n++;
            return n;
        }
    }
}
