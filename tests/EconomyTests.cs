/*
 * Drives the game the way a player would and checks its economy: Play.Boot starts it, Play.Do
 * replays command strings such as "tap", "wait", "drag" and "key back", and Player.Look returns
 * the screen as text for the assertions. Balances, consumable ids and the current chapter are read
 * back through synchronous EventManager broadcasts. SdkPlayerData reaches the SDK's wallet and
 * inventory so that a test can subtract coins or lives to start from a chosen balance. Tests that
 * need state across restarts boot twice on the same new folder, edit its saved state in between
 * with ClosedFor, and delete the folder at the end. ExitLevel and WinLevelOne are step lists that
 * several tests replay.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.SelectCase;
using Assets.Scripts.Utils;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>Lives, coins and keys, shops, purchases, the mystery box, cases and chapters.</summary>
    public class EconomyTests
    {
        /// <summary>
        /// Leaves a running level through the back key and the exit confirmation; in these tests,
        /// leaving a started level this way costs one life.
        /// </summary>
        static readonly string[] ExitLevel = { "key back", "tap OpenExitLevelConfirmation", "tap ForceExitToLocation", "wait 3" };

        /// <summary>
        /// A fixed tap sequence that the mystery box test expects to win level one, ending with
        /// Close and waits once the level is over.
        /// </summary>
        static readonly string[] WinLevelOne =
        {
            "tap Pin01", "tap StartLevel", "wait 3", "tap 3,0,1", "tap 3,2,1", "tap 5,0,0", "tap 5,2,0",
            "tap 1,0,0", "tap 3,2,0", "tap 1,2,0", "tap 3,0,0", "wait 10", "tap Close", "wait 3"
        };

        /// <summary>
        /// Starting a level keeps all five lives and leaving it takes one, which starts the
        /// LifeTimer shown below five minutes.
        /// </summary>
        [Fact]
        public void FailedStartSpendsALifeThatRefillsForTimeWhileClosed()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            Play.Do("tap Pin01", "tap StartLevel", "wait 3");
            Assert.Equal(5, Count(ConsumableType.Life));
            Play.Do(ExitLevel);
            Assert.Equal(4, Count(ConsumableType.Life));
            Assert.Contains("text LifeTimer: 04:", Player.Look());

            // Moving the saved time back 301 s is one second more than the 300 s the running game
            // needs to refill a life, as the other life test's wait shows.
            ClosedFor(folder, 301);   // five minutes

            Play.Boot(folder);
            Assert.Equal(5, Count(ConsumableType.Life));
            Assert.DoesNotContain("LifeTimer", Player.Look());
            Play.Do("wait 300");
            Assert.Equal(5, Count(ConsumableType.Life));   // no timer runs at the maximum

            Play.Do("tap Pin01", "tap StartLevel", "wait 3");
            Play.Do(ExitLevel);
            ClosedFor(folder, 30 * 24 * 3600);   // a month: more milliseconds than an int holds
            Play.Boot(folder);
            Assert.Equal(5, Count(ConsumableType.Life));
            Directory.Delete(folder, true);
        }

        /// <summary>Time passes while the game is closed.</summary>
        static void ClosedFor(string folder, long seconds)
        {
            // The saved file keeps the user data as a JSON string inside the outer JSON, so that
            // string is parsed a second time and written back as a string.
            var stateFile = Path.Combine(folder, "daltavik-state.json");
            var state = JObject.Parse(File.ReadAllText(stateFile));
            var userData = JObject.Parse((string) state["privateGameState"]);
            // Moving the saved timestamp back, in milliseconds, makes the game count that time as
            // passed; seconds is a long, so a month, 2,592,000,000 ms, stays correct here although
            // it is above int's 2,147,483,647.
            userData["LifeTimerSavedTime"] = (long) userData["LifeTimerSavedTime"] - seconds * 1000;
            state["privateGameState"] = userData.ToString();
            File.WriteAllText(stateFile, state.ToString());
        }

        [Fact]
        public void ALifeComesBackWithinTheRunAndLivesCanBeBoughtOnlyWhileNotFull()
        {
            Play.Boot();
            // With all five lives the refill button is not on screen.
            Assert.Contains("nothing called OpenRefillLives", Play.Do("tap OpenRefillLives"));
            Play.Do("tap Pin01", "tap StartLevel", "wait 3");
            Play.Do(ExitLevel);
            Assert.Equal(4, Count(ConsumableType.Life));
            // Takes the 200 coins the game starts with, so the refill must be paid in keys, and
            // being short of them sends the player to the in-app shop.
            SdkPlayerData().Wallet.Subtract(Id(ConsumableType.Coins), 200, "test", "test");
            Assert.Contains("window InAppShop", Play.Do("tap OpenRefillLives", "tap BuyWithAuxCurrency"));   // 5 keys wanted, 3 there
            // Inside the running game a lost life returns after 300 seconds, and the timer is gone
            // once lives are back at five.
            Play.Do("wait 300");
            Assert.Equal(5, Count(ConsumableType.Life));
            Assert.DoesNotContain("LifeTimer", Player.Look());
        }

        [Fact]
        public void WithNoLivesTheLevelDoesNotStartAndRefillLivesSellsFive()
        {
            Play.Boot();
            // With all five lives taken through the SDK inventory, StartLevel keeps the PreLevel
            // window and the map pin and opens RefillLives over them.
            SdkPlayerData().Inventory.Subtract(Id(ConsumableType.Life), 5, "test", "test");
            var output = Play.Do("tap Pin01", "tap StartLevel");
            Assert.Contains("window PreLevel", output);
            Assert.Contains("window RefillLives buttons: BuyBundle, Close", output);
            Assert.Contains("bundlePriceForBaseCurrency: 100", output);
            Assert.Contains("pin Pin01", Player.Look());

            // The bundle restores five lives for 100 of the starting 200 coins.
            Play.Do("tap BuyBundle");
            Assert.Equal(5, Count(ConsumableType.Life));
            Assert.Equal(100, Count(ConsumableType.Coins));
        }

        [Fact]
        public void KeysUnlockAChapterAndMissingKeysAreBoughtWithCoins()
        {
            Play.Boot();
            // The first unlock is paid with the keys at hand and leaves none.
            Assert.Contains("window UnlockChapter", Play.Do("drag 9", "tap DoorNext"));
            Play.Do("tap TryUnlockChapter", "wait 5");
            Assert.Equal(1, Chapter());
            Assert.Equal(0, Count(ConsumableType.Keys));
            SkipStory();

            Play.Do("drag 9", "tap DoorNext");
            SkipStory();
            // Chapter two finds no keys; Buy trades 100 of the 200 coins for 5 keys, and the
            // unlock then spends all 5.
            var output = Play.Do("tap TryUnlockChapter");
            Assert.Contains("window NotEnoughKeysWindow buttons: Buy, Close", output);
            Assert.Contains("updatePrice: 100", output);
            Play.Do("tap Buy");
            Assert.Equal(100, Count(ConsumableType.Coins));
            Assert.Equal(5, Count(ConsumableType.Keys));
            Play.Do("tap TryUnlockChapter");
            SkipStory();
            Play.Do("wait 5");
            Assert.Equal(2, Chapter());
            Assert.Equal(0, Count(ConsumableType.Keys));

            if (Player.Look().Contains("window SelectCase"))
            {
                Play.Do("tap Close");   // the chapter's story may already show the next case
            }
            Play.Do("drag 9", "tap DoorToNextCase");
            Assert.Contains("window SelectCase", Player.Look());
        }

        [Fact]
        public void TileSetShopSellsPiecesAndTheBoughtSetCanBeChosen()
        {
            Play.Boot();
            // The tile set price equals the starting 200 coins; unlocking entry 1 spends them all
            // for 10 TileSet02 pieces, and selecting it makes it the current set.
            Assert.Contains("tileSetPrice: 200", Play.Do("tap OpenTileSetsShop"));
            Play.Do("tap OnUnlockButtonClick 1");
            Assert.Equal(0, Count(ConsumableType.Coins));
            Assert.Equal(10, Count(ConsumableType.TileSet02));
            Play.Do("tap OnSelectButtonClick");
            Assert.Equal(ConsumableType.TileSet02, EventManager.SyncBroadcast(new SyncCurrentTileSetType()).tileSetType);
        }

        [Fact]
        public void TooFewCoinsOpenNoCoinsAndSpendNothing()
        {
            Play.Boot();
            Play.Do("tap OpenTileSetsShop");
            // Entry 2 cannot be paid from 200 coins, so NoCoins opens and neither coins nor
            // TileSet03 pieces change.
            Assert.Contains("window NoCoins buttons: OpenInAppShop, Close", Play.Do("tap OnUnlockButtonClick 2"));
            Assert.Equal(200, Count(ConsumableType.Coins));
            Assert.Equal(0, Count(ConsumableType.TileSet03));
        }

        [Fact]
        public void APackAFewCoinsShortCostsTheMissingCoinsInKeysRoundedUp()
        {
            Play.Boot();
            Play.Do("tap Pin01", "tap StartLevel", "wait 3");
            // Spending the shuffles inside the level and leaving 110 of the 200 coins makes the
            // shuffle pack 10 coins short.
            EventManager.Broadcast(new EvSpendConsumable(ConsumableType.Shuffle, 3));
            SdkPlayerData().Wallet.Subtract(Id(ConsumableType.Coins), 90, "test", "test");
            // The trailing newline makes the match exact, so a price of 10 or 12 would not pass.
            Assert.Contains("bundlePriceFoxAuxCurrency: 1\n", Play.Do("tap UsePowerUpShuffle"));   // 10 of 120 coins missing: 6 keys * 10 / 120 = 0.5
            // Paying takes all 110 coins plus the 1 key, so keys go from 3 to 2.
            Play.Do("tap BuyWithAuxCurrency", "wait 2");
            Assert.Equal(2, Count(ConsumableType.Keys));
            Assert.Equal(0, Count(ConsumableType.Coins));
            Assert.Equal(2, Count(ConsumableType.Shuffle));   // the pack of three, one used at once
        }

        [Fact]
        public void InAppShopListsPackagesAndTheDeclinedPurchaseGrantsNothing()
        {
            Play.Boot();
            Play.Do("tap OpenInAppShop");
            var screen = Player.Look();
            Assert.Contains("inAppTitle: coins_pack_small", screen);
            Assert.Contains("inAppContent: 3000", screen);
            // Heard gathers what the game reports while the commands run; the purchase is
            // declined, so coins stay at 200 while both the failure and the purchase attempt are
            // reported.
            var heard = Heard("tap OnBuyButtonClick 1", "wait 1");
            Assert.Equal(200, Count(ConsumableType.Coins));
            Assert.Contains("Daltavik.TrackIAPFailedEvent product=coins_pack_small", heard);
            Assert.Contains("Answers.LogPurchase item=coins_pack_small", heard);
        }

        [Fact]
        public void PaidInAppPurchaseGrantsThePackage()
        {
            // The firstFrame hook attaches PayingStore to the game's IAPHandler, so buying package
            // 1 goes through: 700 is the starting 200 plus the 500 it grants.
            Play.Boot(firstFrame: () => new PayingStore(UnityEngine.Object.FindObjectOfType<IAPHandler>()));
            Play.Do("tap OpenInAppShop", "tap OnBuyButtonClick 1", "wait 1");
            Assert.Equal(700, Count(ConsumableType.Coins));
        }

        /// <summary>A store that takes the payment, handed to the game's IAPHandler as Unity's store hands one: it sells the products the game sets up.</summary>
        class PayingStore : IStoreListener, IStoreController, IExtensionProvider, IAppleExtensions
        {
            /// <summary>
            /// The game's IAPHandler, seen as the listener that receives each purchase.
            /// </summary>
            readonly IStoreListener game;
            /// <summary>
            /// The controller from Unity purchasing; only OnInitialized sets it.
            /// </summary>
            IStoreController shelf;

            /// <summary>
            /// Registers each product in the game's googleProducts list as consumable and
            /// initializes Unity purchasing with this object as listener, which stores the
            /// controller in shelf; it then hands itself to the game as both controller and
            /// extension provider.
            /// </summary>
            public PayingStore(IAPHandler game)
            {
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (var product in game.googleProducts)
                {
                    builder.AddProduct(product.id, ProductType.Consumable);
                }
                UnityPurchasing.Initialize(this, builder);
                this.game = game;
                game.OnInitialized(this, this);
            }

            /// <summary>
            /// Forwards to shelf, so reading it before OnInitialized has run throws a
            /// NullReferenceException.
            /// </summary>
            public ProductCollection products => shelf.products;

            public void InitiatePurchase(Product product)
            {
                // PurchaseEventArgs has no public constructor that takes the product, so
                // reflection calls the non-public one; the game's ProcessPurchase then runs at
                // once, as if the payment had been taken.
                game.ProcessPurchase((PurchaseEventArgs) Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null));
            }

            public void OnInitialized(IStoreController controller, IExtensionProvider extensions) => shelf = controller;
            /// <summary>
            /// Failures throw, so they end the test with the reason.
            /// </summary>
            public void OnInitializeFailed(InitializationFailureReason error) => throw new InvalidOperationException(error.ToString());
            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) => PurchaseProcessingResult.Complete;
            public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) => throw new InvalidOperationException(reason.ToString());
            /// <summary>
            /// Answers a request for any extension interface this class implements, such as
            /// IAppleExtensions, with itself, and gives default for any other.
            /// </summary>
            public T GetExtension<T>() => this is T extension ? extension : default;
            /// <summary>
            /// No purchase is ever deferred here, so the callback is dropped.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
        }

        [Fact]
        public void MysteryBoxOpensFreeThenForCoinsAndTakeRewardAppliesIt()
        {
            Play.Boot();
            var output = Play.Do(WinLevelOne);
            // Winning keeps all five lives and offers three boxes.
            Assert.Contains("window MysteryBox buttons: Box1, Box2, Box3", output);
            Assert.Equal(5, Count(ConsumableType.Life));

            // The first box is free and coins stay at 200; each opened box shows the price of the
            // next, 20 and then 50, so all three cost 70 and leave 130.
            Assert.Contains("coinsPrice: 20", Play.Do("tap Box1"));
            Assert.Equal(200, Count(ConsumableType.Coins));
            Assert.Contains("coinsPrice: 50", Play.Do("tap Box2"));
            Play.Do("tap Box3");
            Assert.Equal(130, Count(ConsumableType.Coins));
            var profile = UnityEngine.Object.FindObjectOfType<UserProfile>();
            // Box rewards wait as delayed transactions until TakeReward applies them; the coin
            // total then grows by the coin rewards alone.
            var rewards = profile.UserData.DelayedTransactions.ToArray();
            Assert.Equal(3, rewards.Length);

            Play.Do("tap TakeReward", "wait 3");
            Assert.Empty(profile.UserData.DelayedTransactions);
            Assert.Equal(130 + rewards.Where(r => r.type == ConsumableType.Coins).Sum(r => r.count), Count(ConsumableType.Coins));
        }

        [Fact]
        public void RewardsAreChosenByWeight()
        {
            // A fixed seed makes the 1000 draws repeat; weights 1 and 3 give keys 3/4 of the time,
            // about 750 draws, and the range 700 to 800 allows for the spread.
            UnityEngine.Random.InitState(1);
            var rewards = new[] { new RewardDesc { type = ConsumableType.Coins, weight = 1, count = 25 }, new RewardDesc { type = ConsumableType.Keys, weight = 3, count = 1 } };
            var keys = Enumerable.Range(0, 1000).Count(i => RewardSelector.SelectReward(rewards).type == ConsumableType.Keys);
            Assert.InRange(keys, 700, 800);
        }

        [Fact]
        public void DoorsSwitchChaptersAndTheLastSceneIsRemembered()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            // The first DoorNext unlocks chapter 1 with the starting keys; after that, going back
            // and forward asks for no unlock.
            Play.Do("drag 9", "tap DoorNext", "tap TryUnlockChapter", "wait 5");
            Assert.Equal(1, Chapter());
            SkipStory();
            Play.Do("drag -9", "tap DoorPrevious");
            SkipStory();
            Play.Do("wait 5");
            Assert.Equal(0, Chapter());
            Assert.DoesNotContain("window UnlockChapter", Play.Do("tap Close", "drag 9", "tap DoorNext", "wait 5"));   // the chapter's end shows the next case
            Assert.Equal(1, Chapter());

            // A second boot on the same folder restores chapter 1, with the door back to chapter 0
            // on screen.
            Play.Boot(folder);
            Assert.Equal(1, Chapter());
            Assert.Contains("pin DoorPrevious", Player.Look());
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SelectCaseWindowOpensAndPlayReturnsToTheCase()
        {
            Play.Boot();
            Assert.Contains("window SelectCase buttons: OnPlayButtonClick, Close", Play.Do("tap OpenSelectCase"));
            // Playing case 1 closes every window and makes WDM the current case.
            Assert.Contains("no window open", Play.Do("tap OnPlayButtonClick 1"));
            Assert.Equal(CaseId.WDM, EventManager.SyncBroadcast(new SyncCurrentChapter()).caseId);
        }

        [Fact]
        public void SelectCaseScrolledToAPageTakesTapsOnThatCaseAlone()
        {
            Play.Boot();
            Play.Do("tap OpenSelectCase");
            var window = UnityEngine.Object.FindObjectOfType<SelectCaseWindow>();
            // The drag is driven directly, with null event data passed to OnBeginDrag and
            // OnEndDrag around setting the scroll to 0.4; the test expects this to settle on the
            // second of the four cases, the only one whose canvas group takes raycasts.
            window.DiscreteScrollController.OnBeginDrag(null);
            window.scroll.horizontalNormalizedPosition = 0.4f;
            window.DiscreteScrollController.OnEndDrag(null);
            Play.Do("wait 1");
            Assert.Equal(new[] { false, true, false, false }, window.content.GetComponentsInChildren<SelectCaseElement>().Select(e => e.canvasGroup.blocksRaycasts));
        }

        /// <summary>Taps through the story dialogs and tutorial steps a chapter may show when entered or left.</summary>
        static void SkipStory()
        {
            // Gives at most 20 taps, so a dialog button that keeps reappearing cannot loop
            // forever; OnDialogTap is tried before OnScreenTap, and the loop ends once neither is
            // shown.
            for (var i = 0; i < 20; i++)
            {
                var screen = Player.Look();
                var tap = screen.Contains("buttons: OnDialogTap") ? "OnDialogTap" : screen.Contains("buttons: OnScreenTap") ? "OnScreenTap" : null;
                if (tap == null)
                {
                    return;
                }
                Play.Do("tap " + tap, "wait 1");
            }
        }

        static int Id(ConsumableType type)
        {
            // The SDK's Wallet and Inventory take numeric ids, so the game maps each
            // ConsumableType to its id through a synchronous broadcast.
            return EventManager.SyncBroadcast(new SyncConsumableId(type)).consumableId;
        }

        static DaltavikGames.Unity.PlayerData SdkPlayerData()
        {
            // The SDK's player data, where tests take coins from Wallet and lives from Inventory
            // to set up a balance.
            return DaltavikGames.Unity.Daltavik.PlayerData;
        }

        static int Chapter()
        {
            // Chapter 0 is the one the game boots into, and each unlocked door moves it up by one.
            return EventManager.SyncBroadcast(new SyncCurrentChapter()).chapterId;
        }
    }
}
