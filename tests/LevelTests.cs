/*
 * Plays levels of the first chapter through Play's text commands (drag, tap, wait, look) and reads
 * game state from scene objects and synchronous event broadcasts. A test boots a fresh game,
 * either directly or through BootAfter, which writes a profile with earlier levels won and boots
 * again on it. It then opens a level with Start, plays it with Match or Clear, and asserts on
 * screen text, tile sets, consumable counts and timers. The order matters: Boot comes before
 * Start, and Start comes before any tile query, because Tiles only sees the field of the level
 * being played.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Play;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Playing a level of the first chapter (example/data/chapters.json): start, match, win, lose, no moves, power-ups, special tiles, level types.</summary>
    public class LevelTests
    {
        /// <summary>
        /// Keeps only tiles whose object is active in the hierarchy and that report Alive, so
        /// matched tiles drop out of every count and assertion below.
        /// </summary>
        static Tile[] Tiles()
        {
            return Object.FindObjectsOfType<Tile>().Where(t => t.gameObject.activeInHierarchy && t.Alive).ToArray();
        }

        static string Tap(Tile tile)
        {
            // Addresses a tile by its three cell coordinates, so a tile at cell (3,0,1) gives "tap
            // 3,0,1".
            return "tap " + tile.CellCoord.x + "," + tile.CellCoord.y + "," + tile.CellCoord.z;
        }

        static Tile[] FreePair()
        {
            // Groups the free tiles by TypeId and returns two tiles of the first type with at
            // least two free ones. It returns null when no type has a free pair, and Clear relies
            // on that null to fall back to lightning.
            return Tiles().Where(t => t.AvailableForMatch).GroupBy(t => t.TypeId).FirstOrDefault(g => g.Count() >= 2)?.Take(2).ToArray();
        }

        static string Match(Tile[] pair)
        {
            // Two taps in a row make one match attempt; the result joins the output of both taps,
            // one line each.
            return Play.Do(Tap(pair[0]), Tap(pair[1]));
        }

        static bool Open(WindowID id)
        {
            return Object.FindObjectsOfType<Window>().Any(w => w.id == id && w.Opened);
        }

        static LevelStats Stats(int level)
        {
            // Level numbers here start at 1 and the ElementId index starts at 0, so Stats(1) asks
            // about index 0.
            return EventManager.SyncBroadcast(new SyncLevelStats(new ElementId(CaseId.WDM, 0, (byte) (level - 1)))).levelStats;
        }

        static string Start(int level)
        {
            // Drags the location to bring the level's pin to the middle of the screen.
            var camera = Camera.main;
            // Horizontal world distance from the camera to the pin of the requested level; pins
            // hold a 0-based levelIndex.
            var x = Object.FindObjectsOfType<Pin>().First(p => p.levelIndex == level - 1).transform.position.x - camera.transform.position.x;
            // Divides by the visible world width (2 × orthographicSize × aspect), so the drag is
            // measured in screen widths. For example, size 5 and aspect 0.5 give a width of 5, and
            // a pin 2.5 units to the right gives "drag 0.5". Invariant formatting keeps the
            // decimal point whatever the culture. The pin is named with two digits, as in Pin01.
            Play.Do(FormattableString.Invariant($"drag {x / (2f * camera.orthographicSize * camera.aspect)}"), $"tap Pin{level:D2}");
            Until("window PreLevel");
            // The three-second wait lets the field appear before callers read Tiles.
            return Play.Do("tap StartLevel", "wait 3");
        }

        /// <summary>Matches free pairs until the field is empty or the goal is reached; takes the offered power-up when out of moves, lightning when stuck.</summary>
        static string Clear()
        {
            var output = "";
            // At most 100 rounds, so a level that never ends cannot hang the test; the loop stops
            // when the field is empty or the goal notification opens.
            for (var i = 0; i < 100 && Tiles().Length > 0 && !Open(WindowID.GoalNotification); i++)
            {
                var pair = FreePair();
                // An open OutOfMoves window comes first, then a free pair, and only with neither
                // does it tap lightning.
                output += Open(WindowID.OutOfMoves) ? Play.Do("tap UsePowerUp", "wait 2")
                    : pair != null ? Match(pair) : Play.Do("tap UsePowerUpLightning", "wait 3");
            }
            return output;
        }

        /// <summary>A saved game with the first levels of chapter one won with three stars: written by the game's own UserProfile, then loaded by a second run.</summary>
        static string BootAfter(int levelsWon)
        {
            // Both boots share this folder, so the second run reads what the first one saved.
            var folder = NewFolder();
            Play.Boot(folder);
            var profile = Object.FindObjectOfType<UserProfile>();
            for (var i = 0; i < levelsWon; i++)
            {
                // The fourth LevelStats argument is the star count; it is 3 here, as in the
                // summary.
                profile.UserData.UpdateLevelStats(new ElementId(CaseId.WDM, 0, (byte) i), new LevelStats(1000, 0, 0, 3, 30, 1));
                profile.UserData.SetMysteryBoxOpened(new ElementId(CaseId.WDM, 0, (byte) i));
            }
            // Saving must happen before the second boot, which loads the profile from the folder.
            profile.SaveData();
            Play.Boot(folder);
            // The folder is deleted only after the second boot has loaded it.
            Directory.Delete(folder, true);
            return Player.Look();
        }

        [Fact]
        public void StartLevelBuildsTheFieldFromTheLayoutShowsTheGoalAndRunsTheTimer()
        {
            Play.Boot();
            // The layout is read before the level starts, to compare with the tiles the field
            // builds.
            var layout = Object.FindObjectOfType<ChapterModel>().levels.levels[0].layout;
            Play.Do("tap Pin01", "tap StartLevel");
            // Starting a level records one life as a delayed transaction with count -1.
            Assert.Contains(Object.FindObjectOfType<UserProfile>().UserData.DelayedTransactions, t => t.type == ConsumableType.Life && t.count == -1);
            Until("window GoalNotification");
            // Sorted cell strings make the comparison ignore order: every layout cell must hold
            // exactly one alive tile and there are no extra tiles.
            Assert.Equal(layout.Select(t => t.cell.ToString()).OrderBy(c => c), Tiles().Select(t => t.CellCoord.ToString()).OrderBy(c => c));
            var screen = Play.Do("wait 2", "look");
            Assert.Contains("HUD shown: GameHUD, GameFieldBackground", screen);
            Assert.Contains("text Timer: 1:3", screen);
            var time = TimeLeft();
            Play.Do("wait 2");
            // Two seconds of play lower timeLeft by about 2000, so it counts milliseconds; the
            // range allows 100 either way.
            Assert.InRange(time - TimeLeft(), 1900, 2100);
        }

        [Fact]
        public void MatchingTwoFreeTilesRemovesThemAndABlockedTileShakesAndStays()
        {
            Play.Boot();
            Start(1);
            // Any tile not free for matching works here; tapping it must not remove it.
            var blocked = Tiles().First(t => !t.AvailableForMatch);
            Assert.Contains("the tile shakes", Play.Do(Tap(blocked)));
            Assert.True(blocked.Alive);
            Match(FreePair());
            Match(FreePair());
            // The first level starts with 8 tiles (see the restart check below), so two matches
            // leave 4.
            Assert.Equal(4, Tiles().Length);
            var screen = Play.Do("wait 2", "look");
            Assert.Contains("text Score: 300", screen);
            Assert.Contains("text Combo: 3", screen);
        }

        [Fact]
        public void WinningSavesTheStarsUnlocksTheNextLevelAndOpensTheMysteryBox()
        {
            Play.Boot();
            Start(1);
            Clear();
            // Clearing the field with time left shows the time bonus first.
            Assert.Contains("window TimeBonusNotification", Play.Do("wait 3"));
            Assert.Contains("window LevelResults buttons: Close\n  stars: 3", Play.Do("wait 10"));
            Assert.Equal(3, Stats(1).stars);
            Assert.Contains("window MysteryBox", Play.Do("tap Close", "wait 2"));
            Play.Do("tap Box1", "wait 2", "tap TakeReward");
            // The wait's output is joined with a fresh look, so both the windows that opened and
            // the location's pins can be checked.
            var screen = Play.Do("wait 8") + Player.Look();
            Assert.Contains("window PreLevel", screen);
            Assert.Contains("pin Pin01 Level level 1 unlocked 3 stars", screen);
            Assert.Contains("pin Pin02 Level level 2 unlocked", screen);
        }

        [Fact]
        public void OutOfTimeSellsTimeThenGivingUpFailsAndRestartOrExitFollow()
        {
            Play.Boot();
            Start(1);
            // The level timer starts at just over a minute, so 100 seconds runs it out.
            Assert.Contains("window OutOfTime buttons: RefillTimer, GiveUp", Play.Do("wait 100"));
            Play.Do("tap RefillTimer");
            Assert.Equal(170, Count(ConsumableType.Coins));
            // The refill puts the timer back at between 25 and 30 seconds.
            Assert.InRange(TimeLeft(), 25000, 30000);
            Play.Do("wait 30", "tap GiveUp");
            Assert.Contains("window LevelFailed buttons: RestartLevel, ExitToLocation", Play.Do("wait 5"));
            // Giving up costs a life; a second failure below brings the count to 3.
            Assert.Equal(4, Count(ConsumableType.Life));
            Play.Do("tap RestartLevel", "wait 3");
            // Restarting rebuilds all 8 tiles of the first level.
            Assert.Equal(8, Tiles().Length);
            Play.Do("wait 110", "tap GiveUp", "wait 5", "tap ExitToLocation", "wait 3");
            Assert.Equal(3, Count(ConsumableType.Life));
            Assert.Contains("pin Pin01 Level level 1 unlocked", Player.Look());
        }

        [Fact]
        public void OutOfMovesOffersLightningAndSellsAPackWhenNoneAreLeft()
        {
            // Seven levels won unlock level 8.
            BootAfter(7);
            // Spends three lightning so that none are left when the level runs out of moves.
            EventManager.Broadcast(new EvSpendConsumable(ConsumableType.Lightning, 3));
            Start(8);
            // Passes every free bottom-layer tile, but Match taps only the first two, so one pair
            // is matched and a single free tile is left with no partner.
            var output = Match(Tiles().Where(t => t.CellCoord.z == 0 && t.AvailableForMatch).ToArray());
            Assert.Contains("window OutOfMoves buttons: UsePowerUp, ForceExitToLocation", output);
            Assert.Single(Tiles(), t => t.AvailableForMatch);
            // With no lightning left, UsePowerUp opens the shop window instead.
            Assert.Contains("window BuyPowerUp", Play.Do("tap UsePowerUp"));
            Play.Do("tap BuyBundle", "wait 2");
            Assert.Equal(2, Count(ConsumableType.Lightning));
            Assert.Equal(80, Count(ConsumableType.Coins));
            Assert.Empty(Tiles());
        }

        [Fact]
        public void EachPowerUpDoesItsWorkAndSpendsOneOfItsConsumable()
        {
            Play.Boot();
            Start(1);
            Play.Do("tap UsePowerUpHint");
            // The hint marks exactly two tiles.
            Assert.Equal(2, Tiles().Count(t => t.Hint));
            Assert.Contains("text HintCooldown: cooling down", Player.Look());
            Play.Do("tap UsePowerUpHighlight");
            // Highlight marks exactly the blocked tiles and no others.
            Assert.All(Tiles(), t => Assert.Equal(t.Blocked, t.HighlightBlocked));
            var before = Tiles().ToDictionary(t => t.CellCoord.ToString(), t => t.TypeId);
            Play.Do("tap UsePowerUpShuffle", "wait 2");
            // Shuffle changes which type sits at which cell, so the map from cell to TypeId
            // differs.
            Assert.NotEqual(before, Tiles().ToDictionary(t => t.CellCoord.ToString(), t => t.TypeId));
            // Shuffle tapped while the lightning's last tile waits to go: nothing alive is left to shuffle.
            Play.Do("tap UsePowerUpLightning", "frames 6", "tap UsePowerUpShuffle", "wait 2");
            Assert.Empty(Tiles());
            // The lightning ran out of pairs before its five: its cooldown is over all the same.
            Assert.False(EventManager.SyncBroadcast(new SyncPowerUpCooldown(ConsumableType.Lightning)).cooldown);
            foreach (var type in new[] { ConsumableType.Hint, ConsumableType.Highlight, ConsumableType.Shuffle, ConsumableType.Lightning })
            {
                // Each of the four power-ups was used once, and each count ends at 2.
                Assert.Equal(2, Count(type));
            }
        }

        [Fact]
        public void SpecialTilesOfTheLevelConfigsAreGenerated()
        {
            Play.Boot();
            var chapter = Object.FindObjectOfType<ChapterModel>();
            var generated = new System.Collections.Generic.Dictionary<Type, int>();
            foreach (var prefab in chapter.levels.levels)
            {
                var level = Object.Instantiate(prefab);
                // CreateTiles returns pairs, which are flattened into one array of tiles.
                var tiles = level.CreateTiles(0, 0, null, chapter).SelectMany(p => new[] { p.Item1, p.Item2 }).ToArray();
                var config = prefab.specialTiles;
                // Flower tiles are checked against twice flowerTilesCount; every other type is
                // checked against its own count.
                foreach (var (count, type) in new[] { (config.lockedTilesCount, typeof(LockedTile)), (config.flowerTilesCount * 2, typeof(FlowerTile)),
                    (config.freezingTilesCount, typeof(FreezingTile)), (config.rabbitTilesCount, typeof(RabbitTile)), (config.timerTilesCount, typeof(TimerBonusTile)), (config.hiddenTilesCount, typeof(HiddenTile)) })
                {
                    var made = tiles.Count(t => t.GetComponents<SpecialTileBase>().Any(c => c.GetType() == type));
                    // A level may make fewer special tiles of a type than configured, never more.
                    Assert.InRange(made, 0, count);
                    generated[type] = (generated.TryGetValue(type, out var sum) ? sum : 0) + made;
                }
                Object.DestroyImmediate(level.gameObject);
            }
            // Summed over all levels, each of the six special types is made at least once.
            Assert.Equal(6, generated.Count(g => g.Value > 0));
        }

        [Fact]
        public void ALockedTileHasOnlyNeighboursOfEarlierPairsSoOtherMatchesFreeIt()
        {
            Play.Boot();
            var chapter = Object.FindObjectOfType<ChapterModel>();
            var turns = new System.Collections.Generic.List<int>();
            foreach (var prefab in chapter.levels.levels.Where(l => l.specialTiles.lockedTilesCount > 0))
            {
                // Eight runs per level give the random placement several chances, including
                // reaching the maximum turn count checked at the end.
                for (var run = 0; run < 8; run++)
                {
                    var level = Object.Instantiate(prefab);
                    var tiles = level.CreateTiles(0, 0, null, chapter).SelectMany(p => new[] { p.Item1, p.Item2 }).ToArray();
                    foreach (var locked in tiles.Where(t => t.GetComponent<LockedTile>()))
                    {
                        turns.Add(locked.GetComponent<LockedTile>().turnsLeft);
                        // Integer division by 2 turns a pairing index into its pair number (6 and
                        // 7 are both pair 3). Every flat neighbour must belong to an earlier pair
                        // than the locked tile.
                        Assert.All(level.Grid.GetTilesAroundFlatDirections(locked.CellCoord), n => Assert.True(n.pairingInfo.pairingIndex / 2 < locked.pairingInfo.pairingIndex / 2));
                    }
                    Object.DestroyImmediate(level.gameObject);
                }
            }
            // The chapter's turn count range includes its maximum.
            Assert.Equal(chapter.lockedTileConfig.maxTurnsCount, turns.Max());
        }

        [Fact]
        public void LockedFlowerAndTimerBonusTilesDoTheirWork()
        {
            // Eleven levels won unlock levels 5, 7 and 12 used below.
            BootAfter(11);
            Start(5);
            var locked = Tiles().Where(t => t.GetComponent<LockedTile>()).ToArray();
            Assert.InRange(locked.Length, 1, 2);
            Assert.Contains("the tile shakes", Play.Do(Tap(locked[0])));
            Assert.Contains("lockedicon counter", Player.Look());
            // Leaves the level so the next Start begins at the location map.
            Exit();

            Start(7);
            var flowers = Tiles().Where(t => t.GetComponent<FlowerTile>()).ToArray();
            // The squared distance to the nearest flower ranks pairs by how close they lie to the
            // flowers.
            float Distance(Tile tile) => flowers.Min(f => (f.transform.position - tile.transform.position).sqrMagnitude);
            // Matches the non-flower pairs nearest the flowers until at least one flower is no
            // longer blocked, in at most 8 rounds.
            for (var i = 0; i < 8 && flowers.All(f => f.Blocked); i++)
            {
                Match(Tiles().Where(t => t.AvailableForMatch && !flowers.Contains(t)).GroupBy(t => t.TypeId).Where(g => g.Count() >= 2)
                    .Select(g => g.Take(2).ToArray()).OrderBy(p => Distance(p[0]) + Distance(p[1])).First());
            }
            var count = Tiles().Length;
            Play.Do("wait 21");
            // After 21 seconds the field has grown by 4 or 8 tiles, always a multiple of 4.
            Assert.InRange(Tiles().Length - count, 4, 8);
            Assert.Equal(0, (Tiles().Length - count) % 4);
            Exit();

            Start(12);
            var timer = Tiles().Single(t => t.GetComponent<TimerBonusTile>());
            // Returns a free partner of the timer tile followed by the timer itself; the length is
            // 2 only when a partner exists.
            Tile[] WithPartner() => Tiles().Where(t => t != timer && t.TypeId == timer.TypeId && t.AvailableForMatch).Take(1).Append(timer).ToArray();
            float Near(Tile tile) => (timer.transform.position - tile.transform.position).sqrMagnitude;
            // Matches pairs of other types near the timer tile until both the timer tile and a
            // partner are free.
            for (var i = 0; i < 8 && !(timer.AvailableForMatch && WithPartner().Length == 2); i++)
            {
                Match(Tiles().Where(t => t.AvailableForMatch && t.TypeId != timer.TypeId).GroupBy(t => t.TypeId).Where(g => g.Count() >= 2)
                    .Select(g => g.Take(2).ToArray()).OrderBy(p => Near(p[0]) + Near(p[1])).First());
            }
            var time = TimerText();
            Match(WithPartner());
            Play.Do("wait 1");
            // The timer rises by at most 15 seconds and at least 11, since up to 4 seconds may
            // pass during the match and the wait.
            Assert.InRange(TimerText() - time, 15 - 4, 15);
        }

        /// <summary>The seconds the game HUD's timer shows.</summary>
        static int TimerText()
        {
            // Reads the "Timer" line of the screen as minutes and seconds, so "1:35" gives 95.
            var text = Player.Look().Split('\n').First(l => l.StartsWith("text Timer: ")).Substring("text Timer: ".Length).Split(':');
            return int.Parse(text[0]) * 60 + int.Parse(text[1]);
        }

        static void Exit()
        {
            // The back key opens the exit confirmation; leaving this way fails the level, and
            // ExitToLocation then returns to the map.
            Play.Do("key back", "tap OpenExitLevelConfirmation", "tap ForceExitToLocation", "wait 3", "tap ExitToLocation", "wait 3");
        }

        [Fact]
        public void CollectAndFreeItemLevelsEndOnTheirGoalWithATileBonus()
        {
            BootAfter(14);
            Start(6);
            // Every scene behaviour that implements IPuzzleElement counts as part of the collect
            // goal.
            var goal = Object.FindObjectsOfType<MonoBehaviour>().OfType<IPuzzleElement>().ToArray();
            Assert.Contains(goal, e => !e.Collected);
            Clear();
            Assert.All(goal, e => Assert.True(e.Collected));
            // Reaching the goal ends the level while tiles remain; the tile bonus then removes
            // them.
            Assert.NotEmpty(Tiles());
            Assert.Contains("window TileBonusNotification", Play.Do("wait 3"));
            Play.Do("wait 6");
            Assert.Empty(Tiles());
            Until("window LevelResults");

            // A second BootAfter gives the free-item level a fresh game.
            BootAfter(14);
            Start(15);
            var clue = Object.FindObjectOfType<ClueItem>();
            Assert.False(clue.isFree);
            Clear();
            Play.Do("wait 3");
            Assert.True(clue.isFree);
            Until("window LevelResults");
            // Stars are only required to be between 1 and 3, since Clear may use power-ups or lose
            // time.
            Assert.InRange(Stats(15).stars, 1, 3);
        }
    }
}
