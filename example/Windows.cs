// The window prefabs WindowsManager opens by id, as the editor holds them: window component, Animator controller,
// buttons named after the method they call, texts and indicators wired to the window's inspector events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Localization;
using Assets.Scripts.UI.Scroll;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.BuyPowerUp;
using Assets.Scripts.UI.Windows.Cheats;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.UI.Windows.Error;
using Assets.Scripts.UI.Windows.FeatureUnlocked;
using Assets.Scripts.UI.Windows.Goal;
using Assets.Scripts.UI.Windows.InAppShop;
using Assets.Scripts.UI.Windows.LevelFailed;
using Assets.Scripts.UI.Windows.LevelResults;
using Assets.Scripts.UI.Windows.LevelStart;
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.UI.Windows.NoMoves;
using Assets.Scripts.UI.Windows.Pause;
using Assets.Scripts.UI.Windows.RefillTimer;
using Assets.Scripts.UI.Windows.SelectCase;
using Assets.Scripts.UI.Windows.Settings;
using Assets.Scripts.UI.Windows.StarsInfo;
using Assets.Scripts.UI.Windows.TileSetsShop;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Utils.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Box = Assets.Scripts.UI.Windows.MysteryBox.MysteryBox;
using PreLevel = Assets.Scripts.UI.Windows.PreLevelWindow.PreLevelWindow;
using UnlockChapterElement = Assets.Scripts.UI.Windows.UnlockChapter.UnlockChapter;
using C = Assets.Scripts.Gameplay.Core.ConsumableType;
using L = Assets.Scripts.Gameplay.UserProfile.PlayerDataUpdateLocation;

namespace Example
{
    /// <summary>
    /// Window prefabs are built from compact specs: buttons and event links are given as short
    /// strings, and reflection turns them into listeners.
    /// </summary>
    public static class Windows
    {
        /// <summary>
        /// Dialog combines Back and Fader, and Shop adds TopHUD to those. For example, F.Fader |
        /// F.TopHUD needs the fader and shows the top HUD, but the back button does not close the
        /// window.
        /// </summary>
        [Flags]
        enum F { None = 0, Back = 1, Fader = 2, TopHUD = 4, AutoClose = 8, Dialog = Back | Fader, Shop = Back | Fader | TopHUD }

        // String events carrying a text id (the rest carry values shown as they are).
        static readonly string[] TextIds = { "levelGoal", "powerUpName", "powerUpDesc", "updateTitle", "updateDesc", "tileSetTitle", "tileSetDesc", "updateUnlockDescText" };
        /// <summary>
        /// These are three buttons whose method names take no argument.
        /// </summary>
        const string Buy = "BuyBundle BuyWithAuxCurrency Close";
        /// <summary>
        /// onTransactionComplete calls Close. The two availability bools each show or hide their
        /// buy button and their price child; the aux one also shows the missing-currency child.
        /// </summary>
        const string BuyLinks = "onTransactionComplete>Close; purchaseForBaseCurrencyAvailable>BuyBundle,bundlePriceForBaseCurrency; purchaseForAuxCurrencyAvailable>BuyWithAuxCurrency,bundlePriceFoxAuxCurrency,missingCurrencyCount";

        /// <summary>
        /// Both controllers are shared by every window. BuildAll sets them before any Make call,
        /// and Make reads them.
        /// </summary>
        static RuntimeAnimatorController controller, autoCloseController;

        public static List<Window> BuildAll()
        {
            // A shown time of 0 makes a controller that stays open until closed; 1.5 seconds makes
            // one that closes by itself.
            controller = Controller(0f);
            autoCloseController = Controller(1.5f);
            // "OpenWindow(ExitLevelConfirmation)" becomes a button named
            // OpenExitLevelConfirmation; "ExitToLocation+Close" is one button that calls both
            // methods; "SetLocale(de)" becomes SetLocaleDe.
            return new List<Window>
            {
                Make(WindowID.PreLevel, "StartLevel Close", "", F.Shop, StarsView, typeof(PreLevel)),
                Make(WindowID.LevelResults, "Close", "", F.Fader, null, typeof(LevelResultsWindow)),
                Make(WindowID.Pause, "Close OpenWindow(ExitLevelConfirmation) ToggleMusic ToggleSound", "", F.Dialog, AudioStates, typeof(PauseWindow)),
                Make(WindowID.UnlockChapter, "TryUnlockChapter Close", "onTransactionComplete>MoveToLocation,Close", F.Shop,
                    go => SetBundle(go.GetComponent<UnlockChapterElement>(), C.None, C.Keys, C.Coins, ShopType.Default, L.UnlockChapter), typeof(Window), typeof(UnlockChapterElement)),
                Make(WindowID.RefillLives, Buy, BuyLinks, F.Shop,
                    go => SetBundle(go.GetComponent<BundlePurchaseController>(), C.Life, C.Coins, C.Keys, ShopType.Default, L.RefillLifes), typeof(Window), typeof(BundlePurchaseController)),
                Make(WindowID.BuyPowerUp, Buy, BuyLinks, F.Dialog,
                    go => SetBundle(go.GetComponent<BuyPowerUpWindow>(), C.Lightning, C.Coins, C.Keys, ShopType.InLevel, L.InLevel), typeof(Window), typeof(BuyPowerUpWindow)),
                Make(WindowID.SelectCase, "Close", "", F.Shop, SelectCase, typeof(SelectCaseWindow)),
                Make(WindowID.ExitLevelConfirmation, "ForceExitToLocation Close", "", F.Dialog, null),
                Make(WindowID.OutOfTime, "RefillTimer GiveUp", "", F.Fader, OpenSound(Sound.OutOfTimeWindowAppear), typeof(RefillTimerWindow)),
                Make(WindowID.MysteryBox, "TakeReward", "showTakeButton>TakeReward", F.Fader | F.TopHUD, MysteryBoxes, typeof(MysteryBoxController)),
                Make(WindowID.CheatsWindow, "ToggleFpsCounter Close", "", F.Back,
                    go => go.GetComponent<CheatsWindow>().fpsCounterPrefab = Prefab.Done(Prefab.Create<FPSHUD>("FPSCounter")).gameObject, typeof(CheatsWindow)),
                Make(WindowID.OutOfMoves, "UsePowerUp ForceExitToLocation", "", F.Fader,
                    go => go.GetComponent<NoMovesWindow>().powerUpType = C.Shuffle, typeof(NoMovesWindow)),
                Make(WindowID.TileBonusNotification, "OnClick", "", F.None, go => go.GetComponent<BonusNotification>().soundId = Sound.TileBonusNotification, typeof(BonusNotification)),
                Make(WindowID.TimeBonusNotification, "OnClick", "", F.None, go => go.GetComponent<BonusNotification>().soundId = Sound.TimeBonusNotification, typeof(BonusNotification)),
                Make(WindowID.GoalNotification, "Close", "", F.AutoClose, OpenSound(Sound.GameFieldGoalNotification), typeof(GoalNotification)),
                Make(WindowID.TapToContinue, "Close", "", F.None, null),
                Make(WindowID.TileSetsShop, "Close", "", F.Shop, TileSets, typeof(TileSetsShopWindow)),
                Make(WindowID.LevelFailed, "RestartLevel ExitToLocation+Close", "", F.Fader | F.TopHUD, null, typeof(LevelFailedWindow)),
                Make(WindowID.Settings, "ToggleMusic ToggleSound SetLocale(en) SetLocale(de) Close", "", F.Dialog, AudioStates, typeof(SettingsWindow)),
                Make(WindowID.FeatureUnlocked, "Close", "", F.Dialog, null, typeof(Window), typeof(FeatureUnlockedWindow)),
                Make(WindowID.KeysInfo, "Close", "", F.Shop, null),
                Make(WindowID.StarsInfo, "Close", "", F.Shop, null, typeof(StarsInfoWindow)),
                Make(WindowID.InAppShop, "Close", "", F.Shop, InAppShop, typeof(InAppShopWindow)),
                Make(WindowID.NoCoins, "OpenWindow(InAppShop)+Close Close", "", F.Shop, null),
                Make(WindowID.Inbox, "Close", "", F.Dialog, null),
                Make(WindowID.ExitGameConfirmation, "QuitFromApplication Close", "", F.Dialog, null),
                Make(WindowID.NotEnoughKeysWindow, "Buy Close", "actionOnComplete>Close", F.Shop, null, typeof(NotEnoughKeysWindow)),
                Make(WindowID.Error, "Close", "", F.Dialog, null, typeof(ErrorWindow)),
            };
        }

        static Window Make(WindowID id, string buttons, string links, F flags, Action<GameObject> setup, params Type[] types)
        {
            // Without types the object gets a plain Window; otherwise the given types must yield a
            // Window component, because the next line reads it.
            var root = Prefab.Create(id.ToString(), types.Length > 0 ? types : new[] { typeof(Window) });
            var window = root.GetComponent<Window>();
            window.id = id;
            window.canBeClosedByButtonBack = flags.HasFlag(F.Back);
            window.requireFader = flags.HasFlag(F.Fader);
            window.locationTopHUDAction = flags.HasFlag(F.TopHUD) ? ToggleUIAction.Show : ToggleUIAction.None;
            // AutoClose windows take the self-closing controller; every other window takes the one
            // that stays open.
            root.GetComponent<Animator>().runtimeAnimatorController = flags.HasFlag(F.AutoClose) ? autoCloseController : controller;
            // Setup runs before Wire, so children it makes are already there when links look up
            // their targets by name.
            setup?.Invoke(root);
            Wire(root, buttons, links);
            return Prefab.Done(window);
        }

        /// <summary>Opening reports the window open; "Closed" plays Closing, which destroys it. A shown time closes it by itself.</summary>
        static RuntimeAnimatorController Controller(float shownSeconds)
        {
            // With no shown time, Opened has length 1, flag true and no behaviours, and it is left
            // only through the "Closed" condition. With, for example, 1.5, Opened lasts 1.5 with
            // flag false, carries CloseWindowOnExit, and gets one more unconditioned transition
            // straight to Closed.
            var closed = Prefab.If("Closed");
            var shown = shownSeconds > 0f ? new StateMachineBehaviour[] { ScriptableObject.CreateInstance<CloseWindowOnExit>() } : new StateMachineBehaviour[0];
            var result = new RuntimeAnimatorController()
                .AddState("Opening", 0.2f, false, ScriptableObject.CreateInstance<WindowOpenState>())
                .AddState("Opened", shownSeconds > 0f ? shownSeconds : 1f, shownSeconds <= 0f, shown)
                .AddState("Closing", 0.2f, false, ScriptableObject.CreateInstance<DestroyOnExit>())
                .AddState("Closed", 1f, true)
                .AddTransition("Opening", "Opened", true)
                .AddTransition("Opening", "Closing", false, closed)
                .AddTransition("Opened", "Closing", false, closed)
                .AddTransition("Closing", "Closed", true);
            return shownSeconds > 0f ? result.AddTransition("Opened", "Closed", true) : result;
        }

        /// <summary>
        /// Buttons ("Method", "Method(EnumValue)" named MethodEnumValue or OpenId, "First+Second" for two calls) on the object's scripts; then each inspector
        /// event of those scripts: linked ones ("event>Target,Target; ...") call methods or show/hide the named children,
        /// the others get a child of their own: an indicator for bool, a Text for string, a LocalizedText for text ids and args.
        /// </summary>
        static GameObject Wire(GameObject go, string buttons, string links)
        {
            // Only components whose namespace starts with Assets.Scripts are searched, so Unity's
            // own behaviours, such as Image or Button, give no methods or events.
            var scripts = go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Namespace.StartsWith("Assets.Scripts")).ToArray();
            // An empty button string adds no buttons.
            foreach (var spec in buttons.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // The first call names the button and is its first listener; for
                // "ExitToLocation+Close" the button is named ExitToLocation and Close is added as
                // a further listener.
                var calls = spec.Split('+');
                var button = Prefab.Button(go, ButtonName(calls[0]), Call(scripts, calls[0]));
                foreach (var call in calls.Skip(1))
                {
                    button.onClick.AddListener(Call(scripts, call));
                }
            }
            // "a>B,C; d>E" becomes a to [B, C] and d to [E]. An empty string gives no links; a
            // part without ">" or a repeated event name throws.
            var linked = links.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('>'))
                .ToDictionary(l => l[0].Trim(), l => l[1].Split(',').Select(t => t.Trim()).ToArray());
            // This reads the current value of each public instance field whose type derives from
            // UnityEventBase; a null field matches no case below.
            var events = scripts.SelectMany(c => c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => typeof(UnityEventBase).IsAssignableFrom(f.FieldType)).Select(f => (name: f.Name, ev: f.GetValue(c)))).ToArray();
            // Unlinked events are wired first so the children they create exist when linked bool
            // events look up their targets with Find.
            foreach (var (name, ev) in events.Where(e => !linked.ContainsKey(e.name)))
            {
                switch (ev)
                {
                    case UnityEvent<bool> show:
                        show.AddListener(Prefab.Child(go, name).SetActive);
                        break;
                    // A string event named in TextIds drives a LocalizedText key.
                    case UnityEvent<string> text when TextIds.Contains(name):
                        text.AddListener(Localized(go, name).UpdateKey);
                        break;
                    case UnityEvent<string> text:
                        // Any other string event writes straight into the text of a Text child
                        // named after the event, through the text property's setter.
                        text.AddListener((UnityAction<string>) Delegate.CreateDelegate(typeof(UnityAction<string>),
                            Prefab.Child<Text>(go, name), typeof(Text).GetProperty(nameof(Text.text)).GetSetMethod()));
                        break;
                    case UnityEvent<object[]> args:
                        // An args event such as "levelGoalArgs" reaches the same label as its id
                        // event. An unlinked event of any other type gets no listener.
                        args.AddListener(Localized(go, name).UpdateArgs);
                        break;
                }
            }
            foreach (var (name, ev) in events.Where(e => linked.ContainsKey(e.name)))
            {
                foreach (var target in linked[name])
                {
                    // A linked bool event shows or hides each named target. Any other linked event
                    // is cast to a parameterless UnityEvent, which throws for other event types,
                    // and calls each target method.
                    if (ev is UnityEvent<bool> show)
                    {
                        show.AddListener(Find(go, target).SetActive);
                    }
                    else
                    {
                        ((UnityEvent) ev).AddListener(Call(scripts, target));
                    }
                }
            }
            return go;
        }

        static string ButtonName(string call)
        {
            // "Close" stays "Close". "OpenWindow(InAppShop)" splits into OpenWindow, InAppShop and
            // an empty part, giving "Open" plus "InAppShop". "SetLocale(en)" gives "SetLocale"
            // plus "En".
            var parts = call.Split('(', ')');
            return parts.Length == 1 ? call : (parts[0] == "OpenWindow" ? "Open" : parts[0]) + char.ToUpperInvariant(parts[1][0]) + parts[1].Substring(1);
        }

        static UnityAction Call(MonoBehaviour[] scripts, string call)
        {
            var parts = call.Split('(', ')');
            foreach (var script in scripts)
            {
                // The first script, in component order, with a public method of that name taking
                // one parameter when an argument is given, or none otherwise, wins.
                var method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
                if (method == null)
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return (UnityAction) Delegate.CreateDelegate(typeof(UnityAction), script, method);
                }
                var parameter = method.GetParameters()[0].ParameterType;
                // The argument is parsed with the enum type from EnumActionAttribute when present,
                // otherwise with the parameter's own type, which must then be an enum. The parse
                // is case-sensitive, and an int parameter gets the value's number.
                var value = Enum.Parse(method.GetCustomAttribute<EnumActionAttribute>()?.enumType ?? parameter, parts[1]);
                var argument = parameter == typeof(int) ? Convert.ToInt32(value) : value;
                // The argument is parsed once, while wiring; each click then invokes the method
                // through reflection.
                return () => method.Invoke(script, new[] { argument });
            }
            throw new ArgumentException("No method " + call + " on " + scripts.FirstOrDefault()?.gameObject.name);
        }

        static GameObject Find(GameObject root, string name)
        {
            // Inactive descendants are searched too; the first match in hierarchy order wins, and
            // a missing name throws.
            return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        /// <summary>One localized label per text: "levelGoal" takes both the id and "levelGoalArgs".</summary>
        static LocalizedText Localized(GameObject go, string name)
        {
            // The four-letter "Args" suffix is removed, so "levelGoalArgs" and "levelGoal" both
            // map to the label "levelGoal". The first of the two to arrive creates the child with
            // that key; the other reuses it.
            var label = name.EndsWith("Args", StringComparison.Ordinal) ? name.Substring(0, name.Length - 4) : name;
            var existing = go.GetComponentsInChildren<LocalizedText>(true).FirstOrDefault(t => t.name == label);
            if (existing != null)
            {
                return existing;
            }
            var text = Prefab.Child(go, label, typeof(Text), typeof(LocalizedText)).GetComponent<LocalizedText>();
            text.key = label;
            return text;
        }

        static T Element<T>(string buttons, string links, Action<T> setup, params Type[] more) where T : Component
        {
            // The object is named after T, and T is added after the extra types.
            var element = Prefab.Create(typeof(T).Name, more.Append(typeof(T)).ToArray()).GetComponent<T>();
            setup?.Invoke(element);
            Wire(element.gameObject, buttons, links);
            return Prefab.Done(element);
        }

        static RectTransform Content(GameObject parent)
        {
            return (RectTransform) Prefab.Child(parent, "Content", typeof(RectTransform)).transform;
        }

        static Action<GameObject> OpenSound(Sound sound)
        {
            return go => go.GetComponent<Window>().soundOnOpen = sound;
        }

        /// <summary>
        /// For example, RefillLives sells Life for Coins, with Keys as the aux currency.
        /// </summary>
        static void SetBundle(BundlePurchaseController bundle, C type, C currency, C aux, ShopType shop, L location)
        {
            bundle.type = type;
            bundle.currencyType = currency;
            bundle.auxCurrencyType = aux;
            bundle.shopType = shop;
            bundle.location = location;
        }

        static void StarsView(GameObject go)
        {
            var stars = Prefab.Child<StarsWidget>(go, "Stars");
            // One child per star, numbered from 1: with a maximum of 3 stars they are Star1, Star2
            // and Star3.
            stars.stars = Enumerable.Range(1, GameplaySettings.maxStarsPerLevel).Select(i => Prefab.Child(stars.gameObject, "Star" + i)).ToArray();
            go.GetComponent<PreLevel>().starsView = stars;
        }

        /// <summary>On/off labels the music and sound handlers show.</summary>
        static void AudioStates(GameObject go)
        {
            // The handlers sit on child objects, and Wire searches only the components of the
            // object it is given. Each handler is therefore wired on its own: for music, onMusicOn
            // shows the MusicOn label, which reads "on", and onMusicOff shows MusicOff.
            foreach (var (label, type) in new[] { ("Music", typeof(MusicOnOffHandler)), ("Sound", typeof(SoundOnOffHandler)) })
            {
                var handler = Prefab.Child(go, label + "State", type);
                foreach (var state in new[] { "On", "Off" })
                {
                    Prefab.Child<Text>(handler, label + state).text = state.ToLowerInvariant();
                }
                Wire(handler, "", $"on{label}On>{label}On; on{label}Off>{label}Off");
            }
        }

        static void MysteryBoxes(GameObject go)
        {
            var window = go.GetComponent<MysteryBoxController>();
            window.mysteryBoxShadowPrefab = Prefab.Create("MysteryBoxShadow", typeof(Canvas));
            window.rewardSounds = new[] { new RewardSound { type = C.Keys, sound = Sound.MysteryBoxReceiveKeytem } };
            // One reward prefab is shared by all three boxes.
            var reward = Prefab.Done(Prefab.Create<MysteryBoxRewardView>("MysteryBoxReward"));
            // Box i appears after 0.2 times i seconds: 0.2, 0.4 and 0.6.
            window.boxes = Enumerable.Range(1, 3).Select(i =>
            {
                var box = Prefab.Child(go, "Box" + i, typeof(Box), typeof(Button)).GetComponent<Box>();
                box.rewardContentPrefab = reward;
                box.appearDelay = 0.2f * i;
                box.GetComponent<Button>().onClick.AddListener(box.TryOpen);
                // Find needs a descendant named coinsPrice, such as the child Wire creates for an
                // unlinked event of that name.
                Wire(box.gameObject, "", "showPrice>coinsPrice");
                return box;
            }).ToArray();
        }

        static void SelectCase(GameObject go)
        {
            var window = go.GetComponent<SelectCaseWindow>();
            // The window and the scroll share one ScrollRect and one content RectTransform, and
            // the page indicators and snap controller follow the same scroll.
            var scroll = window.scroll = Prefab.Child<ScrollRect>(go, "Scroll");
            scroll.content = window.content = Content(scroll.gameObject);
            scroll.onValueChanged.AddListener(window.OnScrollChanged);
            var pages = window.scrollInidicatorController = Prefab.Child<ScrollIndicatorController>(go, "Pages");
            pages.scroll = scroll;
            pages.container = pages.transform;
            pages.indicatorPrefab = Prefab.Create<UnityEngine.UI.Toggle>("Page");
            window.DiscreteScrollController = Prefab.Child<DiscreteScrollController>(go, "Snap");
            window.DiscreteScrollController.scroll = scroll;
            // The two linked bool events show or hide the play and unlock buttons the same call
            // creates.
            window.element = Element<SelectCaseElement>("OnPlayButtonClick TryUnlockChapter", "togglePlayUI>OnPlayButtonClick; toggleUnlockUI>TryUnlockChapter", e =>
            {
                SetBundle(e, C.None, C.Keys, C.Coins, ShopType.Default, L.SelectCase);
                e.canvasGroup = e.GetComponent<CanvasGroup>();
                // The scale is 0.8 at both ends of the curve and 1 at its middle.
                e.scrollScaleCurve = new AnimationCurve(new Keyframe(0f, 0.8f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0.8f));
            }, typeof(RectTransform), typeof(CanvasGroup));
        }

        static void TileSets(GameObject go)
        {
            var window = go.GetComponent<TileSetsShopWindow>();
            window.content = Content(go);
            // An available tile set shows the select button; an unavailable one shows the unlock
            // button, the price and the progress text.
            window.elementPrefab = Element<TileSetsShopElement>("OnUnlockButtonClick OnSelectButtonClick",
                "availableTileSet>OnSelectButtonClick; unavailableTileSet>OnUnlockButtonClick,tileSetPrice,tileSetProgressText", null);
        }

        static void InAppShop(GameObject go)
        {
            var window = go.GetComponent<InAppShopWindow>();
            window.consumableType = C.Coins;
            window.content = Content(go);
            window.elementPrefab = Element<InAppShopElement>("OnBuyButtonClick", "", null);
        }
    }
}
