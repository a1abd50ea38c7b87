/*
 * Plays stages end to end through the Player's text commands: it taps through the menu to a stage,
 * then swipes matched colours until a condition on the shown screen holds. Host.Seed fixes the
 * dice for each start so that a run repeats. Helpers read numbers back from the shown "label:
 * value" lines and from the debug console's stat lines. The store inventory, preferences, obscured
 * XP, leaderboard and ad result are read or set directly. Several tests restart on the same data
 * directory to check what carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Opencoding.Console;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Cubiq.Tests {
    // A stage played through as a player of the example's scene plays it.
    public class PlayTests {
        // a new start of the game (its dice seeded, so that a run repeats), on to the get-ready screen of the stage
        static Player Ready(int stage, string data = null) {
            // The seed is set after the Player is made and before any tap, so each stage always
            // gets the same dice.
            var player = new Player(data);
            Host.Seed(stage);
            // Unlocking is needed only from stage 2 on; "wait 0" keeps the command list the same
            // length.
            player.Do("tap logo", "wait 14", "tap New Game", "wait 4", stage > 1 ? "press main CheatUnlockAllStages" : "wait 0", "tap stage " + stage, "tap Play", "wait 15");
            return player;
        }

        static Player Play(int stage, string data = null) {
            Player player = Ready(stage, data);
            // Pressing Play and waiting 15 seconds takes the get-ready screen into play.
            player.Do("press Play startPlay true", "wait 15");
            return player;
        }

        static int Number(string shown, string label) {
            // The last matching line is used, so a label shown twice gives its latest value.
            string line = shown.Split('\n').Last(l => l.StartsWith(label));
            // Reads only the leading digits after the label: "score UI: 250 PTS" gives 250. A
            // value with no leading digit makes int.Parse throw.
            return int.Parse(new string(line.Substring(label.Length).TakeWhile(char.IsDigit).ToArray()));
        }

        static int Balance(string item) { return StoreInventory.GetItemBalance(item); }

        // what the debug console says of a stat
        static int Stat(Player player, string stat) {
            player.Do("console ShowStatProgress \"" + stat + "\"");
            // The stat's name is quoted so that multi-word names reach the console command whole.
            string said = DebugConsole.Lines.Last(l => l.StartsWith("Locally stored value for " + stat));
            // The number is taken after the last space, with the final period trimmed:
            // "...Destroyed Cubes: 34." gives 34.
            return int.Parse(said.Substring(said.LastIndexOf(' ') + 1).TrimEnd('.'));
        }

        static bool Rest() { return mainScript.instance.canInteract && !mainScript.instance.beingDestroyed; }

        // until the cubes have rested for a second
        static void Settle(Player player) {
            // Five rests in a row at 0.2-second steps make one still second; any motion resets the
            // count. It gives up after 100 steps (20 seconds) without failing.
            for (int i = 0, still = 0; i < 100 && still < 5; i++) {
                player.Do("wait 0.2");
                still = Rest() ? still + 1 : 0;
            }
        }

        // the cube in the middle of the wall (cubes keep their names, not their places)
        static string Middle() {
            GameObject[] cubes = GameObject.FindGameObjectsWithTag("cubi");
            // The centre of the wall is the mean of all cube positions; the cube nearest to it is
            // found by squared distance.
            var middle = new Vector3(cubes.Average(c => c.transform.position.x), cubes.Average(c => c.transform.position.y), 0);
            return cubes.OrderBy(c => (c.transform.position - middle).sqrMagnitude).First().name;
        }

        // until the screen shows the text (or some seconds have gone)
        static string Await(Player player, string text, float seconds = 10) {
            string shown = player.Show();
            // Returns the last screen even when the text never appears, so callers make their own
            // Contains checks.
            for (float t = 0; t < seconds && !shown.Contains(text); t += 0.5f) {
                shown = player.Do("wait 0.5", "show");
            }
            return shown;
        }

        // how far the colour's meter is filled (full at 2π)
        static float Meter(int colour) {
            // Reads the meter's clipping angle from its shader, so a full meter reads about 6.28.
            return GameObject.Find("meter " + colour).GetComponent<Renderer>().material.GetFloat("_ClippingAngle");
        }

        // swipes lined-up colours whenever the cubes rest, looking at the screen every step, until done with what it shows
        static string PlayUntil(Player player, Func<string, bool> done, int steps = 1000) {
            string shown = player.Show();
            for (int i = 0; i < steps && !done(shown); i++) {
                // Swipes are only looked for while the cubes rest, and Match gets all six meter
                // fills to choose by.
                string move = Rest() ? player.Match(Enumerable.Range(0, 6).Select(Meter).ToArray())?.swipe : null;
                // After a swipe it waits a second; otherwise it waits 0.2 seconds and the second
                // command waits nothing.
                shown = player.Do(move ?? "wait 0.2", move != null ? "wait 1" : "wait 0", "show");
            }
            return shown;
        }

        // what a chest's words give: the store item and how many
        static readonly string[][] Loot = {
            new[] { "cubo booster", "ComboCuboBonus" }, new[] { "time booster", "ComboTimeBonus" }, new[] { "move booster", "ComboMoveBonus" },
            new[] { "xp booster", "ComboXPBonus" }, new[] { "Cubo", "CurrencyCubo" }, new[] { "bomb", "Bomb" }, new[] { "nuke", "Nuke" } };

        static bool Fireworks() {
            return UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name.StartsWith("firework"));
        }

        [Fact]
        public void StageCompleteFireworksCountTimeAndMovesIntoScoreSubmitItAndGoOn() {
            Player player = Play(1);
            // Play goes on until any particle system whose name starts with "firework" is present,
            // the sign that the stage is complete.
            PlayUntil(player, shown => Fireworks());
            Assert.True(Fireworks());

            string complete = Await(player, "bonus: Time Bonus: ", 30);
            Assert.Contains("stage title: Stage Complete", complete);
            Assert.Contains("next stage: Next Stage: Chemistry: 2/10", complete);
            int score = Number(complete, "total points: Score: ");
            // The time and moves bonuses shown before counting begins; the 30-second wait below
            // must add both to the score and bring the time bonus to 0.
            int bonus = Number(complete, "bonus: Time Bonus: ") + Number(complete, "bonus2: Moves Bonus: ");
            Assert.True(bonus > 0);

            string counted = player.Do("wait 30", "show");
            Assert.Contains("total points: Score: " + (score + bonus), counted);
            Assert.Contains("bonus: Time Bonus: 0", counted);
            float xp = ObscuredPrefs.GetFloat("XP");
            Assert.True(xp > 0);
            // The leaderboard entry is submitted with the XP, rounded to a whole number, as its
            // score.
            Assert.Contains(mainScript.instance.leaderBoard, e => e.name == mainScript.instance.playername && e.score == Mathf.RoundToInt(xp).ToString());

            string next = player.Do("press Play startPlay true", "wait 10", "show");
            Assert.Contains("stage number: 2 / 10", next);
            // The next stage starts with a clock of 100 to 109 seconds after 10 seconds of play.
            Assert.InRange(Number(next, "time UI: "), 100, 109);
        }

        [Fact]
        public void GameOverShowsFinalScoreSubmitsItAndContinueAfterAnAdRetryPlaysOn() {
            Player player = Play(1);
            // Plays until some points are scored, so the final score checked below is not 0.
            PlayUntil(player, shown => !shown.Contains("score UI: 0 PTS"));
            player.Do("console LowTimer");
            string over = Await(player, "Continue label", 40);
            int score = Number(over, "score UI: ");
            Assert.Contains("Game Over: Game Over", over);
            Assert.Contains("final score: Final Score: " + score, over);
            Assert.Contains("time UI: 0", over);
            Assert.Contains(mainScript.instance.leaderBoard, e => e.name == mainScript.instance.playername);

            // A failed ad leaves the game over: the retry message appears and the time stays at 0.
            Advertisement.TestResult = ShowResult.Failed;
            string failed = player.Do("press Continue ShowAdContinue", "wait 5", "show");
            Assert.Contains("ad retry message: The ad did not finish. Try again?", failed);
            Assert.Contains("time UI: 0", failed);

            Advertisement.TestResult = ShowResult.Finished;
            string resumed = player.Do("press Retry Ad RetryAd", "wait 15", "show");
            Assert.DoesNotContain("ad retry message", resumed);
            Assert.DoesNotContain("Game Over", resumed);
            // Continuing after the ad keeps half the score by integer division (251 would become
            // 125), resets the moves to 120 and starts the clock from about 120.
            Assert.Contains("score UI: " + score / 2 + " PTS", resumed);
            Assert.Contains("moves UI: 120", resumed);
            Assert.InRange(Number(resumed, "time UI: "), 110, 119);
        }

        [Fact]
        public void BackCubeAndEscapeLeaveForTheMenuAndResumeGoesOn() {
            Player player = Play(1);
            Settle(player);
            string menu = player.Do("tap back cube", "wait 10", "show");
            Assert.Contains("New Game: New Game", menu);
            int time = Number(menu, "time UI: ");
            // The clock does not run in the menu: 10 more seconds leave the time as it was.
            Assert.Contains("time UI: " + time, player.Do("wait 10", "show"));

            string back = player.Do("tap Resume", "wait 8", "show");
            Assert.DoesNotContain("New Game: New Game", back);
            // After 8 seconds back in play the time has fallen by 3 to 8 seconds, allowing for the
            // resume animation.
            Assert.InRange(Number(back, "time UI: "), time - 8, time - 3);

            Settle(player);
            string escaped = player.Do("key Escape", "wait 10", "show");
            Assert.Contains("New Game: New Game", escaped);
            Assert.DoesNotContain("New Game: New Game", player.Do("tap Resume", "wait 8", "show"));
        }

        [Fact]
        public void TutorialShowsStepsAndSwipesThenThePlayerFinishesItFor10CubosThen1() {
            var player = new Player();
            Host.Seed(0);
            // A fresh game with no tutorial played offers the tutorial on the stage select.
            Assert.Contains("stage info: Tutorial", player.Do("tap logo", "wait 14", "tap New Game", "wait 4", "show"));
            string step1 = player.Do("tap Play", "wait 12", "show");
            Assert.Contains("tutorial step 1: Swipe a cube to turn it", step1);
            foreach (var cell in Player.Wall(step1)) {
                // In the tutorial each cube's colour is its number mod 6: "cubi 13" has colour 1,
                // since Substring(5) skips "cubi ".
                Assert.Equal(int.Parse(cell.cube.Substring(5)) % 6, cell.colour);
            }
            Assert.Contains("tutorial step 2: Three or more cubes", Await(player, "tutorial step 2"));
            string step3 = Await(player, "tutorial step 3", 30);
            Assert.Contains("tutorial step 3: Bursting cubes fill the meter", step3);
            Assert.Contains("moves UI: 120", step3);
            // By step 3 the shown swipes have burst cubes, so the score is no longer 0 and the
            // moves are still 120.
            Assert.DoesNotContain("score UI: 0 PTS", step3);
            Assert.Contains("tutorial step 4: Your turn!", Await(player, "tutorial step 4"));

            string bag = PlayUntil(player, shown => shown.Contains("bag amount"));
            Assert.Contains("bag amount: You received 10 Cubos!", bag);
            Assert.Contains("cubo amount: 10", bag);
            Assert.Equal(10, Balance("CurrencyCubo"));
            player.Do("tap reward bag", "wait 10");
            // The "tutPlayed" preference holds the string "True" once the reward bag has been
            // tapped.
            Assert.Equal("True", PlayerPrefs.GetString("tutPlayed"));

            // the next start picks stage 1; the tutorial played again gives 1 Cubo
            var again = new Player(player.Data);
            Assert.Contains("stage info: Stage 1: Chemistry", again.Do("tap logo", "wait 14", "tap New Game", "wait 4", "show"));
            // CheatFillMeters fills the meters at once, so the replayed tutorial ends without
            // swiping.
            again.Do("tap stage 0", "tap Play", "wait 30", "press main CheatFillMeters");
            string once = Await(again, "bag amount", 30);
            Assert.Contains("bag amount: You received 1 Cubo!", once);
            // The replay adds 1 Cubo to the first run's 10.
            Assert.Equal(11, Balance("CurrencyCubo"));
        }

        [Fact]
        public void ShopShowsCardsSellsForAdCubosAndItsDoublerAddsTime() {
            var player = new Player();
            string shop = player.Do("wait 40", "tap Shop", "show");
            Assert.Contains("shop cubos: 0", shop);
            Assert.Contains("item name: Combo Time Bonus\nitem price: 5\nitem description: Combos award extra seconds", shop);
            Assert.Contains("item name: Tripler\nitem price: $2.99", shop);
            Assert.DoesNotContain("New Game: New Game", shop);

            Assert.Contains("confirm price: Watch", player.Do("press Shop Card 9 buttonclicked 9", "show"));
            // Watching the ad for card 9 gives 10 Cubos, and card 0 then costs 5 of them.
            Assert.Contains("shop cubos: 10", player.Do("press confirm Button buyItem", "show"));
            string bought = player.Do("press Shop Card 0 buttonclicked 0", "press confirm Button buyItem", "show");
            Assert.Contains("shop cubos: 5", bought);
            Assert.Equal(1, Balance("ComboTimeBonus"));

            StoreInventory.GiveItem("CurrencyCubo", 500);
            // The 500 Cubos given buy the doubler, which leaves the 5 from before, and its 59
            // minutes start at once.
            string doubled = player.Do("press Shop Card 6 buttonclicked 6", "press confirm Button buyItem", "wait 1", "show");
            Assert.Contains("shop cubos: 5", doubled);
            Assert.Contains("doubler time: 59m", doubled);
            // The doubler is used as soon as it is bought, so none is left in the inventory.
            Assert.Equal(0, Balance("Doubler1Hour"));

            string closed = player.Do("press Close Shop ToggleShop", "show");
            Assert.DoesNotContain("shop cubos", closed);
            Assert.Contains("New Game: New Game", closed);
        }

        [Fact]
        public void ShopBuysNothingWithTooFewCubosUnpaidMoneyOrASkippedAd() {
            var player = new Player();
            // The bomb on card 4 with 0 Cubos shows the "Not enough Cubos!" popup and gives
            // nothing.
            string poor = player.Do("wait 40", "tap Shop", "press Shop Card 4 buttonclicked 4", "press confirm Button buyItem", "show");
            Assert.Contains("cubo popup text: Not enough Cubos!", poor);
            Assert.Equal(0, Balance("Bomb"));

            // Without PayNextPurchase, the money cards 10 and 11 give neither the Tripler nor any
            // Cubos.
            string unpaid = player.Do("press Close Popup ToggleCuboPopup false", "press Shop Card 10 buttonclicked 10", "press Shop Card 11 buttonclicked 11", "show");
            Assert.DoesNotContain("cubo popup text", unpaid);
            Assert.Equal(0, Balance("Tripler"));
            Assert.Equal(0, Balance("CurrencyCubo"));

            Advertisement.TestResult = ShowResult.Skipped;
            string skipped = player.Do("press Shop Card 9 buttonclicked 9", "press confirm Button buyItem", "show");
            Assert.Contains("ad retry message: The ad did not finish. Try again?", skipped);
            Assert.Contains("shop cubos: 0", skipped);
            Assert.Equal(0, Balance("CurrencyCubo"));
        }

        [Fact]
        public void BoostersChosenOnGetReadyAreUsedAtStartAndComboBonusesRiseToTheirCounters() {
            Player player = Ready(1);
            StoreInventory.GiveItem("ComboTimeBonus", 2);
            StoreInventory.GiveItem("ComboMoveBonus", 1);
            // The booster amounts choose how many to use at start; the auto toggle saves 1 under
            // "autoBooster: 2".
            string ready = player.Do("press Time Booster ActivateBooster 2", "press Moves Booster ActivateBooster 1", "press Time Auto ToggleAutoEnable 2", "show");
            Assert.Contains("Time amount: 2", ready);
            Assert.Contains("Moves amount: 1", ready);
            Assert.Equal(1, PlayerPrefs.GetInt("autoBooster: 2"));
            player.Do("press Play startPlay true", "wait 15");
            // Starting uses one of each chosen booster: 2 time boosters go down to 1 and 1 move
            // booster to 0.
            Assert.Equal(1, Balance("ComboTimeBonus"));
            Assert.Equal(0, Balance("ComboMoveBonus"));

            int moves = 120;
            player.Do("press main CheatInfiniteCombos");
            // The lambda keeps the last moves count in `moves` and ends play on the first rise,
            // which only a combo's move bonus gives.
            string combo = PlayUntil(player, shown => { int now = Number(shown, "moves UI: "); bool up = now > moves; moves = now; return up; });
            Assert.Matches("combo text: .*ombo!", combo);
            player.Do("wait 6");
            SpriteFont[] risen = UnityEngine.Object.FindObjectsOfType<SpriteFont>().Where(f => f.text.StartsWith("+")).ToArray();
            foreach (string counter in new[] { "time UI", "moves UI" }) {
                Vector3 at = GameObject.Find(counter).transform.position;
                // Each counter must have a "+" text at its x, within 0.1, at or above its height.
                Assert.Contains(risen, f => Mathf.Abs(f.transform.position.x - at.x) < 0.1f && f.transform.position.y >= at.y);
            }

            // the combos queued no bonus for the boosters that were off (a later XP or Cubo booster would pay it again)
            Assert.Empty(RisingText.XPQueue);
            Assert.Empty(RisingText.CubosQueue);

            // the time booster set to auto-enable is used again by the next start without choosing it
            Play(1, player.Data);
            Assert.Equal(0, Balance("ComboTimeBonus"));
        }

        [Fact]
        public void BombBurstsTheCubeAndItsNeighboursNukeAllEachUsingOne() {
            Player player = Play(1);
            StoreInventory.GiveItem("Bomb", 1);
            StoreInventory.GiveItem("Nuke", 1);
            Settle(player);
            Assert.Contains("bomb amount: 1\nnuke amount: 1", player.Show());
            int burst = Stat(player, "Destroyed Cubes");

            player.Do("press Bomb UseBomb", "tap " + Middle(), "wait 4.5");
            // The bomb bursts 9 cubes, the tapped middle one and those around it; the nuke bursts
            // 25.
            Assert.Equal(burst + 9, Stat(player, "Destroyed Cubes"));
            Assert.Contains("bomb amount: 0", player.Show());
            Settle(player);
            burst = Stat(player, "Destroyed Cubes");
            player.Do("press Nuke UseNuke", "wait 4.5");
            Assert.Equal(burst + 25, Stat(player, "Destroyed Cubes"));
            Assert.Contains("nuke amount: 0", player.Show());
            Assert.Equal(1, Stat(player, "Bombs Used"));
            Assert.Equal(1, Stat(player, "Nukes Used"));
        }

        [Fact]
        public void BombAndNukeDoNothingWithNoneInStock() {
            Player player = Play(1);
            Settle(player);
            int burst = Stat(player, "Destroyed Cubes");
            // With none in stock, the tapped cube keeps its exact position and the destroyed count
            // stays the same.
            Vector3 cube = GameObject.Find("cubi 12").transform.position;
            string shown = player.Do("press Bomb UseBomb", "tap cubi 12", "press Nuke UseNuke", "wait 4.5", "show");
            Assert.Contains("bomb amount: 0\nnuke amount: 0", shown);
            Assert.Equal(cube, GameObject.Find("cubi 12").transform.position);
            Assert.Equal(burst, Stat(player, "Destroyed Cubes"));
            Assert.Equal(0, Stat(player, "Bombs Used") + Stat(player, "Nukes Used"));
        }

        [Fact]
        public void AfterTheLastSubstageTwoRewardChestsOpenToTheirLootAndScoreTurnsToXp() {
            Player player = Play(6);
            // on to the last substage: the way from one substage to the next is the stage complete test's
            typeof(mainScript).GetField("_substage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(mainScript.instance, (ObscuredInt)10);
            player.Do("press main CheatFillMeters", "wait 50");
            // After the last substage, chests 2 and 3 can be tapped and chest 1 is not there.
            Assert.Null(GameObject.Find("chest 1"));
            string opened = player.Do("tap chest 2", "tap chest 3", "wait 2", "show");
            var expected = new Dictionary<string, int>();
            int minutes = 0;
            foreach (string chest in new[] { "chest 2 amount: You got ", "chest 3 amount: You got " }) {
                string said = opened.Split('\n').Single(l => l.StartsWith(chest)).Substring(chest.Length);
                if (said.StartsWith("a ")) {
                    Assert.EndsWith(" minute doubler!", said);
                    // A doubler is worded "a 30 minute doubler!", so its minutes are read after "a
                    // ".
                    minutes += Number(said, "a ");
                } else {
                    string item = Loot.First(l => said.Contains(l[0]))[1];
                    // Other loot begins with its count: "3 bombs!" gives 3. Both chests may give
                    // the same item, so the counts add up.
                    expected[item] = expected.GetValueOrDefault(item) + Number(said, "");
                }
            }
            foreach (var loot in expected) {
                Assert.Equal(loot.Value, Balance(loot.Key));
            }
            Assert.Contains("cubo amount: " + Balance("CurrencyCubo"), opened);
            // The doubler time is shown exactly when a chest gave doubler minutes.
            Assert.Equal(minutes > 0, opened.Contains("doubler time: "));
            // the score turns to XP, then a touch ends the stage: back in the menu
            float xp = XP.xp;
            Assert.True(Number(opened, "total points: Score: ") > 0);
            // After the score has turned into XP, a tap on a chest ends the stage and returns to
            // the menu.
            string end = player.Do("wait 15", "tap chest 2", "wait 15", "show");
            Assert.Contains("New Game: New Game", end);
            Assert.True(XP.xp > xp);
        }

        [Fact]
        public void DoublerShowsItsTimeLeftAndDoublesXpTheBoughtTriplerTriplesIt() {
            var player = new Player();
            player.Do("wait 40");
            StoreInventory.GiveItem("CurrencyCubo", 500);
            // The doubler is bought with 500 given Cubos; the Tripler is a paid purchase and is
            // kept as a non-consumable.
            player.Do("tap Shop", "press Shop Card 6 buttonclicked 6", "press confirm Button buyItem");
            Billing.PayNextPurchase();
            string bought = player.Do("press Shop Card 10 buttonclicked 10", "wait 1", "show");
            Assert.Contains("doubler time: 59m", bought);
            Assert.True(StoreInventory.NonConsumableItemExists("Tripler"));

            // both kept: the game started again plays with six times the XP, three times once the doubler is gone
            player = Play(1, player.Data);
            Assert.Contains("doubler time: 59m", player.Show());
            // With both, each destroyed cube gives 2 × 3 = 6 XP; once the doubler is disabled it
            // gives 3.
            foreach (int times in new[] { 6, 3 }) {
                float xp = ObscuredPrefs.GetFloat("XP");
                int burst = Stat(player, "Destroyed Cubes");
                PlayUntil(player, shown => ObscuredPrefs.GetFloat("XP") > xp);
                Settle(player);
                Assert.True(ObscuredPrefs.GetFloat("XP") > xp);
                // The XP gained must equal the multiplier times the cubes destroyed since the last
                // reading: 10 cubes give 60, then 30.
                Assert.Equal(times * (Stat(player, "Destroyed Cubes") - burst), ObscuredPrefs.GetFloat("XP") - xp);
                Assert.DoesNotContain("doubler time: ", player.Do("console DisableDoubler", "show"));
            }
        }
    }
}
