/*
 * End-to-end tests of the menu screens, driven through a Player that takes text commands such as
 * "tap", "press", "wait" and "show" and returns the screen as "label: text" lines. Each test
 * starts a fresh game, and some restart it on the same data with new Player(player.Data) to check
 * what was saved. Shared helpers retry or poll commands in half-second steps until something
 * holds. Other helpers put the player in a known state: in play on stage 1, holding a bought
 * doubler, or at game over. The update check is tested against a one-shot loopback HTTP server
 * that the game reaches by the http_proxy variable, which WWW reads anew on each request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Cubiq.Tests {
    // XP, name, achievements, leaderboard, settings, credits, quit, console, update check,
    // status boxes, theme decorations, screen fitting and effects.
    public class MenuTests {
        /// <summary>
        /// 40 simulated seconds from a fresh start, used as the time to reach the main menu.
        /// </summary>
        const string Menu = "wait 40";

        // retries a command every half second until it no longer answers with an error
        static string Until(Player player, string command, float seconds = 20) {
            // With the default 20 seconds the loop makes 40 tries, each failed one followed by
            // half a second of waiting, before it gives up.
            for (float t = 0; t < seconds; t += 0.5f) {
                string output = player.Do(command);
                // Any output containing "error:" counts as a failure, so a command that fails for
                // a reason other than timing still runs out the whole time.
                if (!output.Contains("error:")) return output;
                player.Do("wait 0.5");
            }
            // Fails the test with the command text, so a timeout names the step that never
            // succeeded.
            throw new Xunit.Sdk.XunitException("never possible: " + command);
        }

        /// <summary>
        /// Polls at half-second steps, so 20 seconds means at most 40 waits, and stops early once
        /// seen() holds. The final assert evaluates seen() once more, so a condition that turns
        /// false again still fails.
        /// </summary>
        static void WaitFor(Player player, Func<bool> seen, float seconds) {
            for (float t = 0; t < seconds && !seen(); t += 0.5f) player.Do("wait 0.5");
            Assert.True(seen());
        }

        /// <summary>
        /// Searches every line written to the debug console so far, not only lines written during
        /// the current test step.
        /// </summary>
        static bool Logged(string line) { return Opencoding.Console.DebugConsole.Lines.Any(l => l.Contains(line)); }

        /// <summary>
        /// Both floats are compared after rounding to two decimal places, so expected 3.29 matches
        /// 3.2949 but not 3.296.
        /// </summary>
        static void Near(float expected, float actual) { Assert.Equal(expected, actual, 2); }

        // from the menu into play in stage 1
        static void PlayStage1(Player player) {
            // Until retries "press Play" because the Play button does not take the press until the
            // get-ready screen is up, and the 17-second wait then lets play begin before canPlay
            // is checked.
            player.Do("tap New Game", "wait 4", "tap stage 1", "tap Play");
            Until(player, "press Play startPlay true");
            player.Do("wait 17");
            Assert.True(mainScript.instance.canPlay);
        }

        // a Cubo pack bought for (paid) money, then a 1-hour doubler bought with 500 of its Cubos
        static void BuyDoublerWithCubos(Player player) {
            player.Do("tap Shop", "wait 2");
            // Marks only the next purchase as paid. Card 11 is the money-bought Cubo pack, and
            // card 6 is the doubler that then costs 500 of those Cubos.
            Soomla.Store.Billing.PayNextPurchase();
            player.Do("press Shop Card 11 buttonclicked 11", "wait 1", "press Shop Card 6 buttonclicked 6", "wait 1",
                "press confirm Button buyItem", "wait 1");
        }

        // swipes what lines up until some cubes burst and score
        static void ScoreSomePoints(Player player) {
            // Stops at the first nonzero score, or after 100 rounds; when nothing lines up it
            // simply waits a second, and the assert below reports the failure.
            for (int i = 0; i < 100 && mainScript.instance.score == 0; i++) {
                player.Do(player.Match()?.swipe ?? "wait 1", "wait 1");
            }
            Assert.NotEqual(0, mainScript.instance.score);
        }

        static void NameAndPlayUntilGameOver(Player player, params string[] naming) {
            player.Do(Menu);
            player.Do(naming);
            PlayStage1(player);
            ScoreSomePoints(player);
            // LowTimer cuts the remaining time, so 15 seconds is enough for the clock to run out
            // and the Game Over box to appear.
            Assert.Contains("Game Over: Game Over", player.Do("console LowTimer", "wait 15", "show"));
        }

        // the achievement entry whose name is shown as `name`
        static Transform Achievement(string name) {
            // Single throws if no entry, or more than one entry, shows that name, so duplicate
            // names also fail the test.
            return GameObject.Find("achievement list").transform.Cast<Transform>()
                .Single(entry => entry.Find("name").GetComponent<Text>().text == name);
        }

        static bool Playing(string clip) {
            // The clip must both be assigned and playing; a loaded clip that is stopped does not
            // count.
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.clip != null && a.clip.name == clip && a.isPlaying);
        }

        static Transform Deco(string name) { return mainScript.instance.dynamicBG.transform.Find("dynamic bg/" + name); }

        // the version label asks the update server (a loopback server reached through http_proxy)
        static string VersionLabelWhenServerAnswers(string answer, out string request) {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // when http_proxy is set.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string asked = null;
            Task server = Task.Run(() => {
                try {
                    using TcpClient client = listener.AcceptTcpClient();
                    NetworkStream stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // Through a proxy the request line carries the absolute URL, which is why the
                    // caller can compare the full "GET <url> HTTP/1.1" line.
                    asked = reader.ReadLine();
                    // Skips the header lines up to the blank line that ends them; the answer is
                    // only written after the whole request has been read.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    byte[] body = Encoding.ASCII.GetBytes(answer);
                    // Content-Length and Connection: close let the client read exactly the body
                    // and then see the connection end.
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                } catch (SocketException) { } catch (ObjectDisposedException) { }
            });
            // The old value is kept so the finally block can put it back; other tests would
            // otherwise send their requests to this closed port.
            string old = Environment.GetEnvironmentVariable("http_proxy");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try {
                // WWW makes its request as soon as it is constructed, so one simulated second lets
                // the label show the answer.
                string shown = new Player().Do("wait 1", "show");
                // asked is written on the server thread; it stays null if the game never sent a
                // request.
                request = asked;
                return shown;
            } finally {
                Environment.SetEnvironmentVariable("http_proxy", old);
                listener.Stop();
                // Waits at most one second for the server task, so a stuck server cannot hang the
                // test run.
                server.Wait(1000);
            }
        }

        [Fact]
        public void NukedCubesRaiseTheLevelShownWithTheNameWhichUnlocksStageTwo() {
            var player = new Player();
            player.Do(Menu, "tap player name", "type Ann", "key Return");
            Soomla.Store.StoreInventory.GiveItem("Nuke", 4);
            PlayStage1(player);
            Assert.Contains("level UI: Ann - Level 1", player.Do("show"));
            // 25 cubes a nuke, an XP a cube
            for (int i = 0; i < 120 && Soomla.Store.StoreInventory.GetItemBalance("Nuke") > 0; i++) player.Do("press Nuke UseNuke", "wait 0.5");
            Assert.Contains("level UI: Ann - Level 2", player.Do("wait 5", "show"));

            // The back cube only takes a tap once play allows interaction again after the nukes.
            WaitFor(player, () => mainScript.instance.canInteract, 20);
            player.Do("tap back cube");
            WaitFor(player, () => GameObject.Find("New Game") != null, 20);
            string select = player.Do("tap New Game", "wait 4", "tap stage 2", "show");
            Assert.Contains("stage info: Stage 2: Animals", select);
            // The chain is hidden on stage 2 once level 2 unlocks it, while stage 3 stays chained.
            Assert.False(GameObject.Find("stage 2 pivot").transform.Find("chain").gameObject.activeSelf);
            Assert.True(GameObject.Find("stage 3 pivot").transform.Find("chain").gameObject.activeSelf);
        }

        [Fact]
        public void TypedPlayerNameIsShownWithLevelAndSaved() {
            var player = new Player();
            // a backspace takes the last letter back; the name stops at 10 letters
            string shown = player.Do(Menu, "tap player name", "type Barthx\bolomew", "key Return", "wait 1", "show");
            // The trailing newline makes sure the shown name ends there and is not just a prefix
            // of a longer one.
            Assert.Contains("player name: Bartholome\n", shown);
            Assert.Contains("level UI: Bartholome - Level 1", shown);
            Assert.Equal("Bartholome", PlayerPrefs.GetString("Player Name"));

            // A new Player on the same data directory is a restart, so the name must come from the
            // saved "Player Name" preference.
            string restarted = new Player(player.Data).Do("wait 2", "show");
            Assert.Contains("player name: Bartholome\n", restarted);
            Assert.Contains("level UI: Bartholome - Level 1", restarted);
        }

        [Fact]
        public void AchievementsScreenListsFamiliesWithStarsDescriptionAndProgress() {
            var player = new Player();
            player.Do(Menu);
            BuyDoublerWithCubos(player);
            // Carriage returns are stripped so the multi-line Contains checks below can match with
            // "\n" alone.
            string shown = player.Do("press Close Shop ToggleShop", "press Achievements SetActive true", "wait 2", "show").Replace("\r", "");
            Assert.Contains("achievements completed: Achievements completed 1/42", shown);
            // Counts the entries by their "name: " lines: 14 are listed, against the 42 counted in
            // the completed total.
            Assert.Equal(14, shown.Split('\n').Count(l => l.StartsWith("name: ")));
            // spending 500 Cubos reached the service: bronze done, silver next
            Assert.Contains("name: Big Spender\ndescription: Spend 5000 Cubos\nprogress: 10%", shown);
            Transform spender = Achievement("Big Spender");
            Assert.Equal("star on", spender.Find("star1").GetComponent<Image>().sprite.name);
            Assert.Equal("star off", spender.Find("star2").GetComponent<Image>().sprite.name);
            // the XP level and unlocked stages were synced at sign-in
            Assert.Contains("name: Locksmith\ndescription: Unlock 2 stages\nprogress: 50%", shown);
            Assert.Contains("name: Combo Master\ndescription: Make a combo\nprogress: 0%", shown);
            Assert.Equal("star off", Achievement("Combo Master").Find("star1").GetComponent<Image>().sprite.name);

            // next start: the local stat is merged with the service's progress at sign-in
            var again = new Player(player.Data);
            again.Do("wait 2", "console ShowStatProgress Cubos Spent");
            // Checks the exact line among the console lines: the restart kept the 500 Cubos spent.
            Assert.Contains("Locally stored value for Cubos Spent: 500.", Opencoding.Console.DebugConsole.Lines);

            // closed while its entries wait to fill, reopened: the next update fills them
            string reopened = again.Do(Menu, "press Achievements SetActive true", "wait 0.5", "press Close Achievements SetActive false",
                "press Achievements SetActive true", "console ResetAchievements", "wait 2", "show");
            Assert.Contains("achievements completed: Achievements completed 0/42", reopened);
            Assert.Equal(14, reopened.Split('\n').Count(l => l.StartsWith("progress: ")));
        }

        [Fact]
        public void GameOverSubmitsScoreLevelAndNameAndReadsTheBoardBestFirst() {
            var player = new Player();
            // other players' scores already on the service
            Dreamlo.Add("other-best", 100000, 7, "Zed");
            Dreamlo.Add("other-low", 1, 1, "Amy");
            NameAndPlayUntilGameOver(player, "tap player name", "type Ann", "key Return");

            var board = mainScript.instance.leaderBoard;
            Assert.Equal(new[] { "Zed", "Ann", "Amy" }, board.Select(e => e.name));
            Assert.Equal(new[] { 1, 2, 3 }, board.Select(e => e.rank));
            Assert.Equal(mainScript.uniqueName, board[1].uniqueID);
            // The submitted score is the player's XP rounded to a whole number, not the points of
            // the game.
            Assert.Equal(Mathf.RoundToInt(XP.xp).ToString(), board[1].score);
            Assert.Equal(1, board[1].level);
        }

        [Fact]
        public void SettingsChangeAndSaveVolumesAndBackgroundThatTheGameThenUses() {
            var player = new Player();
            player.Do(Menu, "press Settings SetActive true", "wait 3", "swipe slider - fx left", "swipe slider - music left", "wait 0.5");
            // -1 as the default tells a missing key apart from a saved volume of 0.
            int fx = PlayerPrefs.GetInt("Fx Volume", -1), music = PlayerPrefs.GetInt("Music Volume", -1);
            // The swipes lower both sliders without reaching 0, and the ranges require the effects
            // volume to end below 40 and the music below 100.
            Assert.InRange(fx, 1, 39);
            Assert.InRange(music, 1, 99);
            // The SFX mixer volume is the saved percent over 100; a saved 25, for example, gives
            // 0.25.
            Assert.Equal(fx / 100f, cAudio.GetVolume("SFX"), 2);

            Assert.Contains("Music volume: 0", player.Do("tap Mute Music", "show"));
            Assert.Equal(0f, mainScript.instance.menu_AS.volume);
            Assert.Equal(0, PlayerPrefs.GetInt("Music Volume", -1));
            // Unmuting puts back the volume from before muting, both in the preferences and on the
            // menu music source.
            player.Do("tap Mute Music");
            Assert.Equal(music, PlayerPrefs.GetInt("Music Volume", -1));
            Assert.Equal(music / 100f, mainScript.instance.menu_AS.volume, 2);

            Assert.Contains("Background: background: Static", player.Do("tap Background", "show"));
            // The background toggle turns the static background on and the first dynamic one off.
            dynamicOrstaticBG theme = UnityEngine.Object.FindObjectsOfType<splashIntro>()[0].dynamicBG.GetComponent<dynamicOrstaticBG>();
            Assert.True(theme.staticBG.activeSelf);
            Assert.False(theme.dynamicBG[0].activeSelf);

            // next start: the menu music plays at the saved volume, the background stays static
            var again = new Player(player.Data);
            // The restarted game must read both volumes and the static background from the saved
            // data.
            string shown = again.Do(Menu, "press Settings SetActive true", "show");
            Assert.Contains("Background: background: Static", shown);
            Assert.Equal(music / 100f, mainScript.instance.menu_AS.volume, 2);
            Assert.Equal(fx / 100f, cAudio.GetVolume("SFX"), 2);
            Assert.True(UnityEngine.Object.FindObjectsOfType<splashIntro>()[0].dynamicBG.GetComponent<dynamicOrstaticBG>().staticBG.activeSelf);
        }

        [Fact]
        public void CreditsScrollFromTheTopAndLinkOpensItsUrl() {
            var player = new Player();
            string shown = player.Do(Menu, "press Credits SetActive true", "wait 10", "show");
            Assert.Contains("credits text: Cubiq", shown);
            ScrollRect scroll = Player.Find<ScrollRect>("credits scroll");
            // After 10 seconds the credits have begun to scroll down from the top (1 is the top of
            // a vertical ScrollRect), and the position keeps falling while they are open.
            float early = scroll.verticalNormalizedPosition;
            player.Do("wait 10");
            Assert.InRange(early, 0.9f, 0.99f);
            Assert.True(scroll.verticalNormalizedPosition < early);

            player.Do("press Credits Link OpenURL https://prisavia.com");
            // The link does not open a real browser; the URL it was given is read back from
            // Host.LastOpenedURL.
            Assert.Equal("https://prisavia.com", Host.LastOpenedURL);

            Assert.DoesNotContain("credits text:", player.Do("press Close Credits SetActive false", "show"));
            player.Do("press Credits SetActive true");
            // Reopening the credits puts the scroll back to the top.
            Assert.Equal(1f, scroll.verticalNormalizedPosition);
        }

        [Fact]
        public void EscapeInMenuOpensQuitBoxAndYesQuits() {
            var player = new Player();
            Assert.DoesNotContain("quit question:", player.Do(Menu, "show"));
            // Half a second gives the quit box time to appear after Escape.
            Assert.Contains("quit question: Do you want to quit?", player.Do("key Escape", "wait 0.5", "show"));
            player.Do("tap Yes");
            Assert.True(Host.HasQuit);
        }

        [Fact]
        public void ConsoleCommandsEachShowOrChangeWhatTheyNameAndFeedbackWritesTheLog() {
            var player = new Player();
            player.Do(Menu);
            BuyDoublerWithCubos(player);
            // The Tripler is given directly, so that TakeTripler below has one to take away.
            Soomla.Store.StoreInventory.GiveItem("Tripler", 1);
            player.Do("press Close Shop ToggleShop");

            // Gold Bars is not a stat, so it checks the error message for an unknown stat name.
            player.Do("console ShowStatProgress Cubos Spent", "console ShowStatProgress Gold Bars", "console ShowAllStatProgress", "console ShowAllAchievementProgress", "console ShowAchievements");
            Assert.True(Logged("Locally stored value for Cubos Spent: 500."));
            Assert.True(Logged("No such stat exists: Gold Bars"));
            Assert.True(Logged("Cubos Spent: 500\nChests Opened: 0"));
            Assert.True(Logged("Cubos_Spent_Silver: 500\n"));
            // The bronze line pairs 500 spent with a goal of 500 as 100%, while the silver line
            // shows the stat alone.
            Assert.True(Logged("Cubos_Spent_Bronze: 500/500 (100%) Spend 500 Cubos"));

            player.Do("console ResetAchievements", "console ShowAchievements");
            Assert.True(Logged("Cubos_Spent_Bronze: 0/500 (0%)"));
            player.Do("console ClearStats", "console ShowStatProgress Cubos Spent");
            Assert.True(Logged("Locally stored value for Cubos Spent: 0."));

            // Once the doubler is disabled, its time label is no longer on the screen.
            Assert.DoesNotContain("doubler time:", player.Do("console DisableDoubler", "wait 1", "show"));
            player.Do("console TakeTripler", "wait 1");
            Assert.Equal(0, Soomla.Store.StoreInventory.GetItemBalance("Tripler"));

            // Setting XP to 300 directly has to show level 3; ClearXP then has to zero the saved
            // obscured XP and lock stage 3 again, whose lock is lockedScrpt[2].
            XP.xp = 300;
            Assert.Contains("level UI: " + mainScript.instance.playername + " - Level 3", player.Do("show"));
            string cleared = player.Do("console ClearXP", "show");
            Assert.Contains("level UI: " + mainScript.instance.playername + " - Level 1", cleared);
            Assert.Equal(0f, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("XP", -1f));
            Assert.False(newGame.Instance.lockedScrpt[2].unlocked);

            player.Do("tap Send Feedback");
            // Send Feedback writes console_log.txt in the player's data directory, and it must
            // hold lines written before the stats were cleared.
            string log = File.ReadAllText(Path.Combine(player.Data, "console_log.txt"));
            Assert.Contains("Locally stored value for Cubos Spent: 500.", log);
            Assert.Contains("XP reset to level 1.", log);

            PlayStage1(player);
            string low = player.Do("console LowTimer", "console LowMoves", "show");
            // The word boundary rejects three-digit times: "time UI: 100" contains "10" but does
            // not match, while 10 or 9 seconds left does.
            Assert.Matches("time UI: (10|9)\\b", low);
            Assert.Contains("moves UI: 5", low);

            Assert.True(PlayerPrefs.HasKey("UniqueName"));
            // ClearAllData must remove the player's unique name from the preferences along with
            // the rest.
            player.Do("console ClearAllData");
            Assert.False(PlayerPrefs.HasKey("UniqueName"));
        }

        [Fact]
        public void VersionLabelSaysUpdateOnlyWhenServerHasNewerVersion() {
            // A server version of "2" is newer than the game's 1, so the label gains the update
            // notice; "1" gives no notice, though a request is still made.
            string newer = VersionLabelWhenServerAnswers("2", out string request);
            Assert.Equal("GET http://updates.example/cubiq/version HTTP/1.1", request);
            Assert.Contains("label:  Cubiq Beta 1: Cubiq", newer);
            Assert.Contains("UPDATE AVAILABLE! Please update to version 2", newer);

            string same = VersionLabelWhenServerAnswers("1", out request);
            Assert.NotNull(request);
            Assert.Contains("Cubiq Beta 1: Cubiq", same);
            Assert.DoesNotContain("UPDATE", same);
        }

        [Fact]
        public void StatusBoxesShowTheirMessageAndTitleUntilOk() {
            var player = new Player();
            // Card 10 without PayNextPurchase is an unpaid money purchase, which shows only the
            // failure box.
            string failure = player.Do(Menu, "tap Shop", "press Shop Card 10 buttonclicked 10", "show");
            Assert.DoesNotContain("success title:", failure);
            Assert.Contains("failure title: Oops!", failure);
            Assert.Contains("failure message: Something went wrong. Please try again later.", failure);

            Soomla.Store.Billing.PayNextPurchase();
            // Closing the failure box first lets the paid second attempt show only the success
            // box.
            string success = player.Do("press Failure OK closeThis", "press Shop Card 10 buttonclicked 10", "show");
            Assert.Contains("success title: Success!", success);
            Assert.Contains("success message: Your purchase was successful. Thank you!", success);
            Assert.DoesNotContain("failure title:", success);
            Assert.DoesNotContain("success title:", player.Do("press Success OK closeThis", "show"));
        }

        [Fact]
        public void EachStageThemeAnimatesWhileShownAndItsSoundsStopWhenItGoes() {
            var player = new Player();
            // All stages are unlocked first so that each of the 10 themes can be chosen in turn.
            player.Do(Menu, "press main CheatUnlockAllStages");
            // what each theme does while it shows (waiting at most as long as its random delays)
            var acts = new Func<bool>[] {
                () => Playing("boil"),
                () => Deco("leopard").localPosition.z > 10.1f,
                () => Playing("fire") && RenderSettings.ambientLight.r < 0.15f,
                () => Enumerable.Range(0, 3).Any(i => Deco("butterfly " + i).localPosition.z < 69.9f),
                () => Enumerable.Range(0, 4).Any(i => Deco("spider " + i).localPosition.y > -5.9f),
                () => Deco("space").localPosition.z > 0.5f && Deco("stars").GetComponent<Renderer>().material.mainTextureOffset.x > 0,
                () => Enumerable.Range(0, 3).Any(i => Deco("fish school " + i).GetComponent<ParticleSystem>().particleCount > 0),
                () => Deco("die").GetComponent<Rigidbody>().velocity.x > 0 && Mathf.Abs(Deco("die").localPosition.y) < 1,
                () => Deco("curtain 0").localPosition.x < -3f && Deco("heart particles 0").gameObject.activeSelf,
                () => mainScript.instance.dynamicBG.transform.Find("dynamic bg/wizard(Clone)").gameObject.activeSelf,
            };
            for (int stage = 1; stage <= 10; stage++) {
                // Each stage's background is the theme prefab with Unity's "(Clone)" suffix, and
                // the first wait checks that this very theme is the one showing.
                string theme = Scene.Themes[stage - 1] + "(Clone)";
                player.Do("tap New Game", "wait 4", "tap stage " + stage, "tap Play");
                WaitFor(player, () => mainScript.instance.dynamicBG != null && mainScript.instance.dynamicBG.name == theme && mainScript.instance.dynamicBG.activeInHierarchy, 20);
                // 110 seconds covers the longest random delay before a theme acts.
                WaitFor(player, acts[stage - 1], 110);
                // The theme sounds are taken while the theme is still shown, so that they can be
                // checked after it has gone.
                AudioSource[] sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.gameObject.name == "cAudio Theme SFX" && a.isPlaying).ToArray();
                // Retried because the Back button on the get-ready screen takes presses only once
                // that screen is up again.
                Until(player, "press Get Ready Back stopPlay");
                WaitFor(player, () => !mainScript.instance.dynamicBG.activeInHierarchy, 20);
                // A theme sound that is still looping and playing after its theme is hidden fails
                // the test; one-shot sounds may finish.
                Assert.DoesNotContain(sounds, a => a.isPlaying && a.loop);
                // Gives the menu time to settle before the next stage is tapped.
                player.Do("wait 3");
            }
        }

        [Fact]
        public void WideScreenFitsHudAndCamerasAndScreenEffectsRun() {
            var player = new Player();
            player.Do("screen 1920 1080", "wait 2");
            // a 16:9 landscape screen: HUD and playfield move aside, the play camera closes in
            Transform hud = GameObject.Find("hud").transform, field = GameObject.Find("playfield").transform;
            // The positions below are those for a 1920 by 1080 screen: the HUD moves left, the
            // playfield right, and the play camera's orthographic size goes down to 3.12.
            Near(-6.225f, hud.position.x);
            Near(4.98f, hud.position.y);
            Near(3.29f, field.position.x);
            Near(1.58f, field.position.y);
            Camera playCam = Player.Find<Camera>("play cam");
            Near(3.12f, playCam.orthographicSize);
            // in the menu the play camera draws nothing and the level up particles keep their fixed turn
            Assert.Equal(0f, playCam.farClipPlane);
            Assert.Equal(1000f, Player.Find<Camera>("menu cam").farClipPlane);
            Near(270f, GameObject.Find("level up particles").transform.eulerAngles.x);

            Material clouds = Player.Find<Renderer>("clouds").material, menuBg = Player.Find<Renderer>("menu bg").material;
            Material backdrop = Player.Find<Renderer>("backdrop").material;
            // Offsets and colour are taken now and checked again three seconds later, to show that
            // the menu effects animate.
            float cloudsAt = clouds.mainTextureOffset.x, bgAt = menuBg.mainTextureOffset.x, backdropAt = backdrop.mainTextureOffset.x;
            Color bgColor = menuBg.color;
            player.Do("wait 3");
            Assert.True(clouds.mainTextureOffset.x > cloudsAt);
            Assert.True(menuBg.mainTextureOffset.x > bgAt);
            Assert.NotEqual(bgColor, menuBg.color);
            Assert.True(backdrop.mainTextureOffset.x > backdropAt);

            // the shop: its background scrolls, its cards fill a 3 x 5 grid
            player.Do(Menu, "tap Shop", "wait 1");
            Material shopBg = Player.Find<Renderer>("shop bg").material;
            float shopAt = shopBg.mainTextureOffset.x;
            player.Do("wait 0.5");
            // NotEqual rather than a larger offset, since only a change in the shop background's
            // offset is required.
            Assert.NotEqual(shopAt, shopBg.mainTextureOffset.x);
            Vector2 cell = Player.Find<GridLayoutGroup>("card grid").cellSize;
            // Each card cell is 1.5 by 1.5 on this screen.
            Near(1.5f, cell.x);
            Near(1.5f, cell.y);
        }

        // ---- faults in the rules and error paths these screens rest on ----

        [Fact]
        public void ClearedPlayerNameIsNotSubmittedAtGameOver() {
            var player = new Player();
            // touching the name again to retype it clears it; Return with nothing typed leaves it empty
            NameAndPlayUntilGameOver(player, "tap player name", "type Bo", "key Return", "tap player name", "key Return");
            Assert.Equal("", mainScript.instance.playername);
            Assert.True(Logged("We should ask for a name for the high score."));
            Assert.Empty(mainScript.instance.leaderBoard);
            // The saved board in the "dreamlo.board" preference must not hold the player's unique
            // name either.
            Assert.DoesNotContain(mainScript.uniqueName, PlayerPrefs.GetString("dreamlo.board"));
        }

        [Fact]
        public void QuitBoxDeclineClosesWithoutQuittingAndEscapeElsewhereDoesNotAsk() {
            var player = new Player();
            Assert.Contains("quit question:", player.Do(Menu, "key Escape", "wait 0.5", "show"));
            Assert.DoesNotContain("quit question:", player.Do("tap No", "wait 0.5", "show"));
            Assert.False(Host.HasQuit);
            // on the stage select Escape does not ask
            Assert.DoesNotContain("quit question:", player.Do("tap New Game", "wait 4", "key Escape", "wait 0.5", "show"));
            Assert.False(Host.HasQuit);
        }

        [Fact]
        public void FourByThreeScreenWidensTheMenuCameraAndPortraitKeepsTheLayout() {
            var player = new Player();
            player.Do("screen 1024 768", "wait 2");
            // On a 1024 by 768 screen the 4:3 layout widens the menu camera to 5.5 and leaves the
            // HUD at x 0.
            Assert.True(Logged("4:3 aspect ratio detected."));
            Near(5.5f, Player.Find<Camera>("menu cam").orthographicSize);
            Near(0f, GameObject.Find("hud").transform.position.x);

            // A new Player with no screen command gets the other layout: camera sizes 5 and 6 and
            // the playfield at x 2.2.
            new Player().Do("wait 4");
            Near(5f, Player.Find<Camera>("menu cam").orthographicSize);
            Near(6f, Player.Find<Camera>("play cam").orthographicSize);
            Near(0f, GameObject.Find("hud").transform.position.x);
            Near(2.2f, GameObject.Find("playfield").transform.position.x);
        }
    }
}
