// The persistent manager prefabs the first scene's ApplicationController instantiates and keeps across scenes.
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Analytics;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Consumables;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Core.Mechanics.Classic;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Controllers;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.LifeSystem;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Localization;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Actions;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Utils.RemoteLogger;
using Assets.Scripts.Utils.Timers;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DebugConsole = Assets.Scripts.Utils.Diagnostics.Console.Console;

namespace Example
{
    /// <summary>
    /// Build is the only public method; the other methods each make one prefab or part and are
    /// reached through it.
    /// </summary>
    public static class Managers
    {
        /// <summary>
        /// The same five product ids feed both store lists.
        /// </summary>
        static readonly string[] Products = { "coins_pack_small", "coins_pack_medium", "coins_pack_large", "keys_pack_small", "keys_pack_large" };

        /// <summary>
        /// Each entry holds a suit, its number of options and its sprites per option. TileSetPrefab
        /// turns (Points, 9, 1) into nine options with one sprite each, Points1 to Points9, and
        /// (Seasons, 1, 4) into one option with sprites Seasons1 to Seasons4.
        /// </summary>
        static readonly (TileSuitType suit, int options, int sprites)[] Suits =
        {
            (TileSuitType.Points, 9, 1), (TileSuitType.Bamboo, 9, 1), (TileSuitType.Characters, 9, 1), (TileSuitType.Winds, 4, 1),
            (TileSuitType.Dragons, 3, 1), (TileSuitType.Seasons, 1, 4), (TileSuitType.Flowers, 1, 4)
        };

        /// <summary>
        /// The sound each power-up plays, turned into powerUpSettings. The order differs from
        /// LevelHud's and only sets the order of that array.
        /// </summary>
        static readonly (ConsumableType type, Sound sound)[] PowerUps =
        {
            (ConsumableType.Lightning, Sound.PowerUpLightning1), (ConsumableType.Shuffle, Sound.PowerUpShuffle),
            (ConsumableType.Hint, Sound.PowerUpHint), (ConsumableType.Highlight, Sound.PowerUpHightlight)
        };

        /// <summary>
        /// Effect fields named here get a spine effect that plays once; every other spine effect
        /// field loops.
        /// </summary>
        static readonly string[] OneShotEffects = { "lightningEffectPrefab", "lightEffectPrefab", "infectionEffectPrefab" };

        /// <summary>The prefabs in the order ApplicationController instantiates them: settings and services before the HUDs that read them.</summary>
        public static GameObject[] Build()
        {
            // Every Sound except None gets a clip named after it, and each music theme gets two
            // looping clips, named the theme plus 1 and plus 2. Among the plain Hud calls,
            // ScreenFader is the only one passed false for startHidden.
            var prefabs = new[]
            {
                Prefab.Create("GlobalCache", typeof(GlobalCache)),
                Prefab.Create("GlobalTimer", typeof(GlobalTimer)),
                Settings(),
                Localization(),
                Audio<SoundManager, ExternalSoundsLoader>("SoundManager", m => m.sounds = Values<Sound>().Select(id => new SoundDesc { id = id, clip = Clip(id) }).ToArray()),
                Audio<MusicManager, ExternalMusicLoader>("MusicManager", m => m.themes = Values<MusicTheme>()
                    .Select(id => new MusicManager.MusicThemeDesc { id = id, clips = new[] { Clip(id + "1"), Clip(id + "2") }, loop = true }).ToArray()),
                Prefab.Create("UserProfile", typeof(UserProfile)),
                Prefab.Create("LifeSystem", typeof(LifeSystem)),
                Prefab.Create("AnalyticsController", typeof(AnalyticsController)),
                Iap(),
                Errors(),
                Statistics(),
                Prefab.Create("Cheats", typeof(Cheats)),
                Prefab.Create("Console", typeof(DebugConsole)),
                WindowList(),
                LocationHUDTop(),
                LocationHUDBottom(),
                Hud("LocationHUDScroll", UIVisibilityGroup.LocationHUDScroll, true, typeof(Image)),
                GameHud(),
                Hud("ScreenFader", UIVisibilityGroup.ScreenFader, false, typeof(Image)),
                Hud("GameFieldBackground", UIVisibilityGroup.GameFieldBackground, true, typeof(SpriteRenderer)),
                Fader()
            };
            // Done runs on each prefab only after the whole array exists, so no prefab is finished
            // while later ones are still being made.
            foreach (var prefab in prefabs)
            {
                Prefab.Done(prefab.transform);
            }
            return prefabs;
        }

        static GameObject Settings()
        {
            var settings = Prefab.Create<GameplaySettings>("GameplaySettings");
            // Every effect prefab field: particle systems play once (the freeze ones last while frozen), spine effects run their one animation.
            foreach (var f in typeof(GameplaySettings).GetFields().Where(f => f.Name.EndsWith("EffectPrefab") && f.Name != "scoreEffectPrefab"))
            {
                // A ParticleSystem field gets particles that loop only when its name starts with
                // freeze. Any other field gets the spine effect's GameObject, so its type must
                // accept a GameObject or SetValue throws ArgumentException. lightningEffectPrefab,
                // if it is not a ParticleSystem field, gets a non-looping spine effect because it
                // is in OneShotEffects.
                f.SetValue(settings, f.FieldType == typeof(ParticleSystem)
                    ? (object) Particles(f.Name, f.Name.StartsWith("freeze"))
                    : SpineEffect(f.Name, "animation", !OneShotEffects.Contains(f.Name)));
            }
            settings.scoreEffectPrefab = ScorePopup();
            // Placeholder sprites carry nothing but their names.
            settings.rabbitSprite = Art("Rabbit");
            settings.flowerSmallSprite = Art("FlowerSmall");
            settings.flowerBigSprite = Art("FlowerBig");
            settings.puzzleElementColor = Color.white;
            settings.tilePrefab = TilePrefab();
            // One instance of each mechanic controller is shared by every level type that maps to
            // it.
            var classic = Prefab.Create<ClassicMechanicController>("ClassicMechanic");
            var puzzle = Prefab.Create<CollectPuzzleController>("CollectPuzzleMechanic");
            var free = Prefab.Create<FreeItemController>("FreeItemMechanic");
            // Classic and FreeItem get their own controllers, and every other level type gets the
            // collect puzzle controller. The goal key is the lower-cased type name, so
            // CollectLetters gives ui_level_goal_collectletters.
            settings.LevelTypesDesc = Values<LevelType>().Select(type => new LevelTypeDesc
            {
                type = type,
                controller = type == LevelType.Classic ? classic : type == LevelType.FreeItem ? (MechanicControllerBase) free : puzzle,
                levelGoal = "ui_level_goal_" + type.ToString().ToLower(),
                levelScoreGoal = "ui_level_goal_score"
            }).ToArray();
            // One entry per case except None, with chapter covers named Cover{case}Ch1 up to
            // Cover{case}Ch{chaptersCountInCase}.
            settings.cases = Values<CaseId>().Select(c => new CaseDesc
            {
                type = ConsumableSettings.GetChapterConsumableType(c),
                id = c,
                cover = Art("Cover" + c),
                unlockDescriptionTextId = "ui_select_case_unlock_" + c.ToString().ToLower(),
                chapterCovers = Enumerable.Range(1, GameplaySettings.chaptersCountInCase).Select(i => Art("Cover" + c + "Ch" + i)).ToArray()
            }).ToArray();
            // consumableSettings is a non-public field, so it is written through Set. Keys use the
            // lower-cased type, so Coins gives ui_consumable_coins_title and icons Coins92 to
            // Coins300.
            Set(settings, "consumableSettings", Values<ConsumableType>().Select(t => new ConsumableSettings
            {
                type = t,
                icon92 = Art(t + "92"),
                icon136 = Art(t + "136"),
                icon180 = Art(t + "180"),
                icon300 = Art(t + "300"),
                textTitle = "ui_consumable_" + t.ToString().ToLower() + "_title",
                textDesc = "ui_consumable_" + t.ToString().ToLower() + "_desc",
                notEnoughWindowID = NotEnoughWindow(t)
            }).ToArray());
            // powerUpSettings is also reached through Set, one entry per power-up in the order of
            // PowerUps.
            Set(settings, "powerUpSettings", PowerUps.Select(p => new PowerUpSettings { type = p.type, soundId = p.sound }).ToArray());
            // Builds six sets from TileSet01 + 0 to TileSet01 + 5, so the tile set values must be
            // consecutive in the enum.
            settings.tileSets = Enumerable.Range(0, 6).Select(i => TileSetPrefab(ConsumableType.TileSet01 + i)).ToArray();
            return settings.gameObject;
        }

        static WindowID NotEnoughWindow(ConsumableType type)
        {
            // Keys, Coins, Life and Time each open their own window.
            switch (type)
            {
                case ConsumableType.Keys:
                    return WindowID.InAppShop;
                case ConsumableType.Coins:
                    return WindowID.NoCoins;
                case ConsumableType.Life:
                    return WindowID.RefillLives;
                case ConsumableType.Time:
                    return WindowID.OutOfTime;
                default:
                    // Types that IsTileSet accepts open the tile shop, and any value numerically
                    // at or after CaseWDMCh01 opens chapter unlock. Everything else opens the
                    // power-up purchase window, so the result depends on the enum's declared
                    // order.
                    return ConsumableSettings.IsTileSet(type) ? WindowID.TileSetsShop
                        : type >= ConsumableType.CaseWDMCh01 ? WindowID.UnlockChapter : WindowID.BuyPowerUp;
            }
        }

        static Tile TilePrefab()
        {
            // The BoxCollider and the Animator are read with GetComponent, so both must already be
            // on the object Create makes.
            var tile = Prefab.Create<Tile>("Tile");
            var box = tile.GetComponent<BoxCollider>();
            // The centre is half the size (0.57 = 1.14 / 2 and 0.87 = 1.74 / 2), so the collider
            // spans 0 to 1.14 by 0 to 1.74 from the tile's origin.
            box.center = new Vector3(0.57f, 0.87f, 0f);
            box.size = new Vector3(1.14f, 1.74f, 0.2f);
            // Every visual part hangs under one View child.
            tile.view = Prefab.Child(tile.gameObject, "View");
            tile.shadow = Prefab.Child<SpriteRenderer>(tile.view, "Shadow");
            tile.backgroundNape = Prefab.Child<SpriteRenderer>(tile.view, "Nape");
            tile.backgroundFace = Prefab.Child<SpriteRenderer>(tile.view, "Face");
            tile.symbolSprite = Prefab.Child<SpriteRenderer>(tile.view, "Symbol");
            tile.letterOption = Prefab.Child<TextMeshPro>(tile.view, "Letter");
            tile.overlayIcon = Prefab.Child<SpriteRenderer>(tile.view, "OverlayIcon");
            tile.overlaySprite = Prefab.Child<SpriteRenderer>(tile.view, "OverlaySprite");
            tile.textCounter = Prefab.Child(tile.view, "Counter", typeof(TextMeshPro), typeof(TurnsView));
            // Letter, overlay icon, overlay sprite and counter start inactive; shadow, nape, face
            // and symbol stay active.
            foreach (var hidden in new[] { tile.letterOption.gameObject, tile.overlayIcon.gameObject, tile.overlaySprite.gameObject, tile.textCounter })
            {
                hidden.SetActive(false);
            }
            tile.animator = tile.GetComponent<Animator>();
            // Idle and Hidden switch on the Hidden bool, with HiddenTileEffect on the Hidden
            // state. Shake is reached only from Idle and returns to Idle.
            tile.animator.runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Idle", 1f, true)
                .AddState("Hidden", 1f, true, ScriptableObject.CreateInstance<HiddenTileEffect>())
                .AddTransition("Idle", "Hidden", false, Prefab.If("Hidden"))
                .AddTransition("Hidden", "Idle", false, Prefab.Not("Hidden"))
                .AddState("Shake", 0.5f, false).AddTransition("Idle", "Shake", false, Prefab.If("Shake"))
                .AddTransition("Shake", "Idle", true);
            // Overlay icons are named like LockedIcon, and only Locked shows its counter.
            tile.specialTileDesc = new[] { TileType.Locked, TileType.Flower, TileType.Freezing, TileType.Rabbit, TileType.TimerBonus }
                .Select(t => new SpecialTileViewDesc { type = t, overlayIcon = Art(t + "Icon"), showCounter = t == TileType.Locked }).ToArray();
            return Prefab.Done(tile);
        }

        static TileSet TileSetPrefab(ConsumableType type)
        {
            // The set takes the enum name, for example TileSet01, and its text keys use the
            // lower-cased name: ui_tileset01_title and ui_tileset01_desc.
            var set = Prefab.Create<TileSet>(type.ToString());
            set.type = type;
            set.title = "ui_" + type.ToString().ToLower() + "_title";
            set.description = "ui_" + type.ToString().ToLower() + "_desc";
            // A non-looping spine effect with an empty animation name. Symbol is added after
            // SpineEffect has already run Blank.Fill, so Fill never sees it.
            var hidden = SpineEffect("HiddenEffect", "", false);
            Prefab.Child<SpriteRenderer>(hidden.gameObject, "Symbol");
            set.hiddenEffectPrefab = hidden.GetComponent<SkeletonAnimation>();
            set.tileSuits = Suits.Select(s =>
            {
                // Each suit is a child named after its suit type.
                var suit = Prefab.Child<TileSuit>(set.gameObject, s.suit.ToString());
                suit.type = s.suit;
                // Sprite names end in the option number for one-sprite suits and in the sprite
                // number for multi-sprite suits.
                suit.tileOptions = Enumerable.Range(1, s.options).Select(o => new TileOptionBase
                {
                    sprites = Enumerable.Range(1, s.sprites).Select(k => Art(s.suit.ToString() + (s.sprites > 1 ? k : o))).ToArray()
                }).ToArray();
                return suit;
            }).ToArray();
            return Prefab.Done(set);
        }

        static ParticleSystem Particles(string name, bool loop)
        {
            var particles = Prefab.Create<ParticleSystem>(name);
            // MainModule is a struct, but its setters write through to the particle system, so the
            // changes below reach it.
            var main = particles.main;
            // Every effect built here lasts half a second.
            main.duration = 0.5f;
            main.loop = loop;
            return particles;
        }

        static GameObject SpineEffect(string name, string animation, bool loop)
        {
            var skeleton = Prefab.Create<SkeletonAnimation>(name);
            skeleton.loop = loop;
            skeleton.AnimationName = animation;
            // Blank.Fill gives placeholders to the null serialized object fields of every
            // component under the skeleton, including SkeletonAnimation itself.
            return Blank.Fill(skeleton.gameObject);
        }

        static GameObject ScorePopup()
        {
            var effect = Prefab.Create("ScoreEffect", typeof(ScoreEffect), typeof(TextMesh), typeof(Animator));
            // Show plays once and moves on to Gone; DestroyOnExit is attached to Show.
            effect.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Show", 1f, false, ScriptableObject.CreateInstance<DestroyOnExit>())
                .AddState("Gone", 1f, false)
                .AddTransition("Show", "Gone", true);
            return effect;
        }

        static GameObject Localization()
        {
            var localization = Prefab.Create<LocalizationService>("LocalizationService");
            // The auto translator is a separate prefab that the service references, not a child of
            // it.
            localization.autoTranslatorPrefab = Prefab.Create("AutoTranslator", typeof(AutoTranslator));
            return localization.gameObject;
        }

        static GameObject Audio<TManager, TLoader>(string name, Action<TManager> setup) where TManager : Component
        {
            // The loader component sits on the manager's own object, and setup runs after it has
            // been added.
            var manager = Prefab.Create<TManager>(name);
            Prefab.Add(manager.gameObject, typeof(TLoader));
            setup(manager);
            return manager.gameObject;
        }

        static GameObject Iap()
        {
            // Google and Apple lists are built separately, so they are separate arrays with
            // separate sprites for the same ids.
            var iap = Prefab.Create<IAPHandler>("IAPHandler");
            iap.googleProducts = Products.Select(id => new ProductDesc { id = id, icon = Art(id) }).ToArray();
            iap.appleProducts = Products.Select(id => new ProductDesc { id = id, icon = Art(id) }).ToArray();
            return iap.gameObject;
        }

        static GameObject Errors()
        {
            var errors = Prefab.Create<ErrorHandler>("ErrorHandler");
            // Only the parse-game-state error gets a message.
            errors.messages = new[] { new ErrorMessage { code = ErrorCode.ParseGameStateError, textId = "ui_error_parse_game_state" } };
            return errors.gameObject;
        }

        static GameObject Statistics()
        {
            var statistics = Prefab.Create<RemoteStatistics>("RemoteStatistics");
            // At most 10 logs go in each request.
            statistics.maxLogsPerRequest = 10;
            statistics.googleScriptUrl = "http://127.0.0.1:8080/statistics";
            return statistics.gameObject;
        }

        static GameObject WindowList()
        {
            var manager = Prefab.Create<WindowsManager>("WindowsManager");
            // The windows come from Windows.BuildAll, and SelectCaseToggle is added to the same
            // object.
            manager.windows = Windows.BuildAll();
            Prefab.Add(manager.gameObject, typeof(Assets.Scripts.UI.Toggle.SelectCaseToggle));
            return manager.gameObject;
        }

        static GameObject Fader()
        {
            // The fader switches between two looping states, Off and On, on the enabled bool.
            var fader = Prefab.Create("WindowsFader", typeof(WindowsFader), typeof(Image));
            fader.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Off", 1f, true)
                .AddState("On", 1f, true)
                .AddTransition("Off", "On", false, Prefab.If("enabled"))
                .AddTransition("On", "Off", false, Prefab.Not("enabled"));
            return fader;
        }

        /// <summary>
        /// A group the code shows and hides: Visible -> Hiding -> Hidden -> Showing -> Visible, the two moves
        /// reporting their end to UIVisibilityController; a group that starts hidden first sets its bools so.
        /// </summary>
        static GameObject Hud(string name, UIVisibilityGroup group, bool startHidden, Type content, params StateMachineBehaviour[] onShown)
        {
            // Every HUD canvas is on the HUD sorting layer. A content type adds an art child named
            // name plus Art, for example ScreenFaderArt; null adds none.
            var hud = Prefab.Create(name, typeof(Canvas), typeof(UIVisibilityController));
            hud.GetComponent<Canvas>().sortingLayerName = "HUD";
            Story.Visible(hud, group, startHidden, onShown);
            if (content != null)
            {
                Prefab.Child(hud, name + "Art", content);
            }
            return hud;
        }

        /// <summary>A HUD the player taps: its buttons call UserActions and AudioActions, and are shut while input is locked.</summary>
        static GameObject TappableHud(string name, UIVisibilityGroup group, params StateMachineBehaviour[] onShown)
        {
            // Tappable HUDs always start hidden and have no art child.
            var hud = Hud(name, group, true, null, onShown);
            // Opens reads UserActions and AudioActions from the HUD. On a HUD without them both
            // lookups return null, and a click would throw NullReferenceException.
            foreach (var type in new[] { typeof(PlayerInputChecker), typeof(UserActions), typeof(AudioActions) })
            {
                Prefab.Add(hud, type);
            }
            return hud;
        }

        static GameObject LocationHUDTop()
        {
            var hud = TappableHud("LocationHUDTop", UIVisibilityGroup.LocationHUDTop, ScriptableObject.CreateInstance<SendTopLocationHUDEnabledOnEnter>());
            // The top HUD lists the four bars it shows.
            hud.GetComponent<UIVisibilityController>().options = new[] { UIOption.StarsBar, UIOption.HeartsBar, UIOption.KeysBar, UIOption.CoinsBar };
            // Max digits are 0 for lives, 5 for coins and 3 for keys.
            var lives = Bar(hud, "Lives", ConsumableType.Life, WindowID.RefillLives, Sound.LocationHUDButtonAddLives, TutorialAnchorId.LifeBar, 0);
            var timer = Prefab.Child(lives.gameObject, "LifeTimer", typeof(Text), typeof(LifeTimerDataProvider));
            // isNonFull shows or hides the life timer and the add-lives button together.
            lives.isNonFull.AddListener(timer.SetActive);
            lives.isNonFull.AddListener(lives.button.gameObject.SetActive);
            Bar(hud, "Coins", ConsumableType.Coins, WindowID.InAppShop, Sound.LocationHUDButtonAddCoins, TutorialAnchorId.CoinsBar, 5);
            Bar(hud, "Keys", ConsumableType.Keys, WindowID.KeysInfo, Sound.LocationHUDTapKeysPanel, TutorialAnchorId.KeysBar, 3);
            var stars = Prefab.Child<StarsCounter>(hud, "StarsBar");
            ShowText(stars.starsProgressInChapter, Prefab.Child<Text>(stars.gameObject, "Stars"));
            // The OpenStarsInfo button sits inside the stars bar and is the anchor's touch target.
            Anchor(stars.gameObject, TutorialAnchorId.StarsBar, Opens(hud, stars.gameObject, WindowID.StarsInfo, Sound.LocationHUDTapStarsPanel).gameObject);
            return hud;
        }

        static ConsumableBarView Bar(GameObject hud, string name, ConsumableType type, WindowID buy, Sound sound, TutorialAnchorId anchor, int digits)
        {
            // For Coins this gives a bar named CoinsBar, a button named OpenInAppShop and a count
            // text named Coins.
            var bar = Prefab.Child<ConsumableBarView>(hud, name + "Bar");
            bar.type = type;
            bar.buyWindowID = buy;
            bar.button = Opens(hud, bar.gameObject, buy, sound);
            var count = Prefab.Child(bar.gameObject, name, typeof(Text), typeof(LimitedNumberProvider)).GetComponent<LimitedNumberProvider>();
            count.maxDigits = digits;
            bar.consumableCountChanged.AddListener(count.UpdateValue);
            Anchor(bar.gameObject, anchor, bar.button.gameObject);
            return bar;
        }

        static GameObject LocationHUDBottom()
        {
            var hud = TappableHud("LocationHUDBottom", UIVisibilityGroup.LocationHUDBottom);
            // Three buttons sit directly on the HUD: OpenSelectCase, OpenTileSetsShop and
            // OpenSettings. Only the store button gets an anchor, and that anchor touches the
            // button itself.
            Opens(hud, hud, WindowID.SelectCase, Sound.LocationHUDButtonCaseSelection);
            Anchor(Opens(hud, hud, WindowID.TileSetsShop, Sound.LocationHUDButtonStore).gameObject, TutorialAnchorId.TileStop, null);
            Opens(hud, hud, WindowID.Settings, Sound.LocationHUDButtonSettings);
            return hud;
        }

        static GameObject GameHud()
        {
            var hud = TappableHud("GameHUD", UIVisibilityGroup.GameHUD, ScriptableObject.CreateInstance<SendGameHUDEnabledOnEnter>());
            var timer = Prefab.Child(hud, "Timer", typeof(Text), typeof(LevelTimerView), typeof(LevelTimerSound));
            // The timer starts hidden, and GameHUD's enableTimer event shows it.
            timer.SetActive(false);
            ShowText(timer.GetComponent<LevelTimerView>().timerText, timer.GetComponent<Text>());
            ((GameHUD) Prefab.Add(hud, typeof(GameHUD))).enableTimer.AddListener(timer.SetActive);
            Anchor(timer, TutorialAnchorId.Timer, null);
            var score = Prefab.Child(hud, "Score", typeof(Text), typeof(ScoreDataProvider), typeof(Animator)).GetComponent<ScoreDataProvider>();
            // The score's easing effect is also handed to the star bar below, so both follow the
            // same effect.
            score.easingEffect = score.GetComponent<IntEasingEffect>();
            score.animator = score.GetComponent<Animator>();
            Anchor(score.gameObject, TutorialAnchorId.ScoreBar, null);
            var bar = Prefab.Child(hud, "StarBar", typeof(StarProgressBar), typeof(Animator)).GetComponent<StarProgressBar>();
            bar.headTransform = Prefab.Child(bar.gameObject, "Head").transform;
            bar.animator = bar.GetComponent<Animator>();
            bar.easingEffect = score.easingEffect;
            for (int i = 1; i <= GameplaySettings.maxStarsPerLevel; i++)
            {
                // One star effect per star, with starIndex counted from 1.
                Prefab.Child<StarEffect>(bar.gameObject, "Star" + i).starIndex = i;
            }
            var combo = Prefab.Child<ComboView>(hud, "ComboBar");
            ShowText(combo.comboMultiplierChanged, Prefab.Child<Text>(combo.gameObject, "Combo"));
            Anchor(combo.gameObject, TutorialAnchorId.ComboBar, null);
            // The pause button sits directly on the HUD.
            Opens(hud, hud, WindowID.Pause, Sound.GameHUDPauseButton);
            LevelHud.AddPowerUps(hud);
            return hud;
        }

        /// <summary>A button named after what it opens, wired to UserActions.OpenWindow and AudioActions.PlaySound.</summary>
        static Button Opens(GameObject hud, GameObject parent, WindowID id, Sound sound)
        {
            // Looked up on the HUD rather than on the parent, so buttons nested inside bars still
            // use the HUD's actions.
            var actions = hud.GetComponent<UserActions>();
            var audio = hud.GetComponent<AudioActions>();
            // Named Open plus the window id, for example OpenPause. The window opens before the
            // sound plays, following the listeners' order.
            var button = Prefab.Button(parent, "Open" + id, () => actions.OpenWindow((int) id));
            button.onClick.AddListener(() => audio.PlaySound((int) sound));
            return button;
        }

        static void Anchor(GameObject target, TutorialAnchorId id, GameObject touchTarget)
        {
            var anchor = (TutorialAnchor) Prefab.Add(target, typeof(TutorialAnchor));
            anchor.id = id;
            // Without a touch target, the anchor's own object is the target.
            anchor.touchTarget = touchTarget ?? target;
        }

        /// <summary>A string event bound to a Text's text, as the inspector binds a dynamic string.</summary>
        static void ShowText(UnityEvent<string> ev, Text text)
        {
            // CreateDelegate binds directly to the setter of Text.text.
            ev.AddListener((UnityAction<string>) Delegate.CreateDelegate(typeof(UnityAction<string>), text, "set_text"));
        }

        static void Set(object target, string field, object value)
        {
            // Only non-public instance fields are found. An unknown name gives null, and SetValue
            // then throws NullReferenceException.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        static T[] Values<T>()
        {
            // Drops any value whose name is None and keeps the rest in Enum.GetValues order,
            // sorted by value.
            return Enum.GetValues(typeof(T)).Cast<T>().Where(v => v.ToString() != "None").ToArray();
        }

        static Sprite Art(string name)
        {
            // Makes a new sprite on each call, so the same name twice gives two objects.
            return new Sprite { name = name };
        }

        static AudioClip Clip(object id)
        {
            // Takes object so that both enum ids and built strings can name the clip.
            return new AudioClip { name = id.ToString() };
        }
    }
}
