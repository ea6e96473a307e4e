// The player's input, one command a line, and what the player would see on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Localization;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Turns text commands into simulated touches and key presses, advances the engine loop, and
    /// reports the screen as text. Execute is the entry point. Look gives the full picture, and
    /// Changes reports the window listing only when it differs from the last one reported.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Execute returns this for any unknown command word.
        /// </summary>
        public const string Help =
            "commands: tap NAME [N] (Nth of that name) | tap X,Y,Z (a tile) | drag SCREENS (the location) | key NAME (escape, back) | wait SECONDS | frames N | scene HeroViewer | look | quit";

        /// <summary>
        /// Holds the window listing last reported, shared by Look and Changes. Look resets it to
        /// the full current listing, and Changes compares against it. It starts empty, so the first
        /// window that appears is always reported.
        /// </summary>
        static string lastWindows = "";

        /// <summary>Runs one command, lets a second of game time pass after taps and keys, and says what changed.</summary>
        public static string Execute(string line)
        {
            // Splits the line into at most two pieces, the command word and the rest, so "tap
            // Close 2" gives "tap" and "Close 2". Repeated spaces between them are dropped by
            // RemoveEmptyEntries.
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                // A blank or whitespace-only line does nothing and returns an empty string rather
                // than the help text.
                return "";
            }
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            // The command word is matched ignoring case; the argument is passed on as typed.
            switch (parts[0].ToLowerInvariant())
            {
                case "tap":
                    var result = Tap(arg);
                    // The tap result is taken first, then a second of game time passes so window
                    // transitions can settle before Changes compares the listings.
                    Wait(1f);
                    return result + Changes();
                case "key":
                    // "back" maps to Escape. Any other name is parsed as a KeyCode member name
                    // ignoring case, so "space" works, while an unknown name throws out of
                    // Execute.
                    Input.PressKey(arg.ToLowerInvariant() == "back" ? KeyCode.Escape : (KeyCode) Enum.Parse(typeof(KeyCode), arg, true));
                    Wait(1f);
                    return "key " + arg + Changes();
                case "wait":
                    // The number is parsed with the invariant culture, so "0.5" means half a
                    // second whatever the machine's locale; a malformed number throws.
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    return "waited " + arg + " s" + Changes();
                case "frames":
                    EngineLoop.Run(int.Parse(arg));
                    return "ran " + arg + " frames" + Changes();
                case "drag":
                    var dragged = Drag(float.Parse(arg, CultureInfo.InvariantCulture));
                    Wait(1f);
                    return dragged + Changes();
                case "scene":
                    // Only HeroViewer may be loaded directly; its name is compared ignoring case.
                    if (!string.Equals(arg, SceneName.HeroViewer.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return "only HeroViewer loads this way; chapters are reached through their doors and the select-case window";
                    }
                    SceneLoader.StartLoadScene(SceneName.HeroViewer);
                    Wait(3f);
                    return "loaded scene " + arg + Changes();
                case "look":
                    // Look refreshes the baseline itself, so Changes is not appended here.
                    return Look();
                default:
                    return Help;
            }
        }

        public static void Wait(float seconds)
        {
            EngineLoop.RunSeconds(seconds);
        }

        /// <summary>Taps the active object of that name as a finger would: a button, a tile, a pin.</summary>
        public static string Tap(string name)
        {
            // The tile lookup uses the whole argument before any trailing count is split off, so
            // "3,1,0" finds the active, alive tile in that cell. A tile found this way wins over
            // any object of the same name.
            var tile = Object.FindObjectsOfType<Tile>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Alive && Cell(t) == name);
            var words = name.Split(' ');
            // A trailing number picks the Nth match: "Close 2" gives nth 2 and name "Close". A
            // single word or a non-numeric last word leaves nth at 0.
            var nth = words.Length > 1 && int.TryParse(words[words.Length - 1], out var n) ? n : 0;
            if (nth > 0)
            {
                name = string.Join(" ", words.Take(words.Length - 1));
            }
            var matches = Live().Where(t => string.Equals(t.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            // The order of choice is the tile, then the Nth match counted from one (null when the
            // count is past the end), and otherwise the last match in the found list.
            var target = tile != null ? tile.transform : nth > 0 ? matches.ElementAtOrDefault(nth - 1) : matches.LastOrDefault();
            if (target == null)
            {
                return "nothing called " + name + " on screen";
            }
            var go = target.gameObject;
            var raycaster = go.GetComponentInParent<GraphicRaycaster>();
            // Since && binds tighter than ||, the raycaster check only counts when a raycaster
            // exists. The tap is also refused when the object's visibility group is hidden or
            // something covers it.
            if (raycaster != null && !raycaster.enabled || Hidden(go) || !OnTop(go))
            {
                return name + " does not respond";
            }
            // The event data is built without an EventSystem; only the pin path sets a position on
            // it.
            var data = new PointerEventData(null);
            var pin = go.GetComponentInParent<Pin>();
            var touchHandler = Object.FindObjectOfType<PinsTouchHandler>();
            // A pin is tapped through the scene's PinsTouchHandler at the pin's screen position
            // rather than on the pin itself. The main camera is needed to project that position.
            if (pin != null && touchHandler != null && Camera.main != null)
            {
                if (!InView(pin))
                {
                    return name + " is not in view";
                }
                data.position = Camera.main.WorldToScreenPoint(pin.transform.position);
                touchHandler.OnPointerDown(data);
                touchHandler.OnPointerUp(data);
                return "tapped " + name;
            }
            // A click handler takes priority over down and up handlers, and only one of these
            // paths runs.
            var click = go.GetComponent<IPointerClickHandler>();
            if (click != null)
            {
                click.OnPointerClick(data);
                if (tile != null)
                {
                    // One frame lets the tile's animator enter its new state before it is read.
                    // Shake is checked first, so a refused tap reports shaking rather than
                    // selection.
                    EngineLoop.Run(1);
                    return "tapped " + name + (tile.animator.GetCurrentAnimatorStateInfo(0).IsName("Shake") ? ": the tile shakes" : tile.Selected ? ": selected" : "");
                }
                return "tapped " + name;
            }
            var down = go.GetComponent<IPointerDownHandler>();
            var up = go.GetComponent<IPointerUpHandler>();
            // An object with only a down or only an up handler is still tapped; the missing half
            // is skipped.
            if (down != null || up != null)
            {
                down?.OnPointerDown(data);
                up?.OnPointerUp(data);
                return "tapped " + name;
            }
            return name + " can't be tapped";
        }

        static bool Hidden(GameObject go)
        {
            // Returns true only when an enclosing UIVisibilityController's Animator has Hidden
            // set. Without a controller the result is null, which is not equal to true, so the
            // method returns false.
            return go.GetComponentInParent<UIVisibilityController>()?.GetComponent<Animator>().GetBool("Hidden") == true;
        }

        /// <summary>
        /// Whether a touch there reaches the object and not what covers it: a tutorial step that ends on a screen tap takes
        /// every touch (its tap catcher blocks raycasts), dialogs and the tutorial lie above the windows, and an open window's
        /// canvas takes every touch beneath it, but for the HUD the windows raise onto their own layer.
        /// </summary>
        static bool OnTop(GameObject go)
        {
            var tutorial = go.GetComponentInParent<TutorialView>() != null;
            // While any visible tutorial tap catcher blocks raycasts, only objects inside a
            // tutorial view count as on top.
            if (Object.FindObjectsOfType<TutorialView>().Any(v => v.tapHandler.activeInHierarchy && !Hidden(v.gameObject) && v.tapHandler.GetComponent<CanvasGroup>().blocksRaycasts))
            {
                return tutorial;
            }
            // The top window is the one with the highest SortingOrder. OrderBy is stable, so among
            // equal orders the last one found wins.
            var top = Object.FindObjectsOfType<Window>().OrderBy(w => w.SortingOrder).LastOrDefault();
            // With no window open, everything counts as on top.
            return top == null || tutorial || go.GetComponentInParent<IDialogView>() != null || go.GetComponentInParent<Window>() == top
                || go.GetComponentInParent<Canvas>()?.sortingLayerName == GameplaySettings.layerWindowsHUDName;
        }

        /// <summary>Whether the pin lies on the screen, where a finger can touch it.</summary>
        static bool InView(Pin pin)
        {
            var point = Camera.main.WorldToScreenPoint(pin.transform.position);
            // Screen pixels with inclusive bounds: a pin exactly on the edge counts as in view.
            return point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
        }

        /// <summary>Drags the location's scroll view as a finger would: positive screen widths bring what lies right into view.</summary>
        static string Drag(float screens)
        {
            var scroller = Object.FindObjectOfType<LocationScroller>();
            var scroll = scroller?.GetComponent<ScrollRect>();
            // The location must exist, have an enabled ScrollRect, and not be covered.
            if (scroll == null || !scroll.enabled || !OnTop(scroll.gameObject))
            {
                return "the location does not scroll";
            }
            // orthographicSize is half the visible height, so the visible world width is 2 × size
            // × aspect: size 5 and aspect 1.6 give 16 units.
            var width = 2f * Camera.main.orthographicSize * Camera.main.aspect;
            // Converts screens into a fraction of the camera's travel. With a width of 16 and a
            // camera range from 0 to 64, one screen adds 0.25. The clamp stops a drag past either
            // end at 0 or 1.
            scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition + screens * width / (scroller.maxCameraX - scroller.minCameraX));
            return "dragged " + screens + " screens";
        }

        /// <summary>What the player sees: open windows with their texts and buttons, the HUD, the location's pins or the level's tiles.</summary>
        public static string Look()
        {
            var text = new StringBuilder();
            text.AppendLine("== screen ==");
            // Storing the listing here means the next command's Changes reports only what differs
            // from this look.
            lastWindows = Windows();
            text.Append(lastWindows);
            // Lists every HUD group except None whose synchronous query reports that it is not all
            // hidden.
            var shown = Enum.GetValues(typeof(UIVisibilityGroup)).Cast<UIVisibilityGroup>()
                .Where(g => g != UIVisibilityGroup.None && !EventManager.SyncBroadcast(new SyncUIVisibilityState(g)).allHidden);
            text.AppendLine("HUD shown: " + string.Join(", ", shown));
            text.AppendLine("balances: " + string.Join(", ", new[] { ConsumableType.Life, ConsumableType.Coins, ConsumableType.Keys }
                .Select(c => c + " " + EventManager.SyncBroadcast(new SyncConsumable(c)).count)));
            text.AppendLine("language: " + Object.FindObjectOfType<LocalizationService>()?.CurrentLocale);
            // Any active, alive tile means a level is on screen; otherwise the location's pins are
            // listed.
            var tiles = Object.FindObjectsOfType<Tile>().Where(t => t.gameObject.activeInHierarchy && t.Alive).ToArray();
            if (tiles.Length > 0)
            {
                // Sorted by z, then y, then x, so the listing runs layer by layer and row by row.
                foreach (var tile in tiles.OrderBy(t => t.CellCoord.z).ThenBy(t => t.CellCoord.y).ThenBy(t => t.CellCoord.x))
                {
                    // The face is shown only when the tile has an option and is not hidden;
                    // otherwise "?" keeps it secret, as on screen.
                    text.AppendLine(string.Format("tile {0} face {1} {2}{3}", Cell(tile),
                        tile.TileOption != null && !tile.Hidden ? tile.TypeId.ToString() : "?", tile.AvailableForMatch ? "free" : "blocked", TileMarks(tile)));
                }
                text.Append(LevelHud.Goal());
            }
            else
            {
                var pins = Object.FindObjectsOfType<Pin>().OrderBy(p => p.name).ToArray();
                foreach (var pin in pins)
                {
                    // The level index is shown counting from one: levelIndex 0 prints "level 1".
                    text.AppendLine("pin " + pin.name + " " + pin.type + (pin.type == PinType.Level ? " level " + (pin.levelIndex + 1) : "") + " " + PinText(pin));
                }
                if (pins.Length > 0)
                {
                    text.AppendLine("pins in view: " + string.Join(", ", pins.Where(InView).Select(p => p.name)));
                }
            }
            // Lists loose texts outside windows, pins and tiles that are not in a hidden HUD
            // group. Window texts are already listed by Windows.
            foreach (var label in Texts(Live().Where(t => t.GetComponentInParent<Window>() == null && t.GetComponentInParent<Pin>() == null && t.GetComponentInParent<Tile>() == null
                && !Hidden(t.gameObject))))
            {
                text.AppendLine("text " + label);
            }
            return text.ToString();
        }

        static string Windows()
        {
            var text = new StringBuilder();
            foreach (var window in Object.FindObjectsOfType<Window>().Where(w => w.gameObject.activeInHierarchy))
            {
                var buttons = window.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name);
                text.AppendLine("window " + window.id + (window.Opened ? "" : " (opening/closing)") + " buttons: " + string.Join(", ", buttons));
                // Stars are read from the window's animator and shown only when positive.
                if (window.GetComponent<Animator>().GetInteger("Stars") > 0)
                {
                    text.AppendLine("  stars: " + window.GetComponent<Animator>().GetInteger("Stars"));
                }
                foreach (var label in Texts(window.GetComponentsInChildren<Transform>()))
                {
                    text.AppendLine("  " + label);
                }
            }
            // Dialog text from Story.Screen is part of the listing, so a dialog change also counts
            // in Changes.
            text.Append(Story.Screen());
            return text.ToString();
        }

        static string Changes()
        {
            var windows = Windows();
            // The listings are compared as whole strings, so any text change inside a window, such
            // as a counter, counts as a change.
            if (windows == lastWindows)
            {
                return "";
            }
            lastWindows = windows;
            // When no window and no dialog text remain, the change is reported as "no window
            // open".
            return "\n" + (windows.Length > 0 ? windows.TrimEnd() : "no window open");
        }

        /// <summary>A tile is named by its cell, "x,y,z", as the player taps it.</summary>
        static string Cell(Tile tile)
        {
            // A cell at (3,1,0) gives "3,1,0", the form that Tap matches against.
            return tile.CellCoord.x + "," + tile.CellCoord.y + "," + tile.CellCoord.z;
        }

        /// <summary>What marks a tile: its special icon and counter, and the looks its animator is set to.</summary>
        static string TileMarks(Tile tile)
        {
            var marks = new List<string>();
            // The overlay icon is named by its sprite only when the icon is active and has a
            // sprite.
            if (tile.overlayIcon.gameObject.activeSelf && tile.overlayIcon.sprite != null)
            {
                marks.Add(tile.overlayIcon.sprite.name);
            }
            if (tile.textCounter.activeSelf)
            {
                marks.Add("counter " + tile.textCounter.GetComponent<TMP_Text>().text);
            }
            // Each animator flag in this list that is set is added, so a tile might read " counter
            // 3 selected frozen" after lowercasing.
            marks.AddRange(new[] { "Selected", "Hint", "HighlightBlocked", "Frozen", "Hidden" }.Where(tile.animator.GetBool));
            // The leading space separates the marks from "free" or "blocked"; with no marks
            // nothing is appended.
            return marks.Count > 0 ? " " + string.Join(" ", marks).ToLowerInvariant() : "";
        }

        static string PinText(Pin pin)
        {
            var view = pin.GetComponentInChildren<PinView>();
            // A pin without an active view is reported as "(hidden)".
            if (view == null || !view.gameObject.activeInHierarchy)
            {
                return "(hidden)";
            }
            var animator = view.GetComponent<Animator>();
            // The first set flag in the order Door, Unknown, Locked wins; with none set, the pin
            // is unlocked.
            var state = animator.GetBool("Door") ? "door" : animator.GetBool("Unknown") ? "unknown" : animator.GetBool("Locked") ? "locked" : "unlocked";
            // Counts only active star objects and skips empty slots.
            var stars = view.stars.Count(s => s != null && s.gameObject.activeSelf);
            return state + (stars > 0 ? " " + stars + " stars" : "");
        }

        /// <summary>The text id behind a text that has no translation, so the reader can tell texts apart.</summary>
        static string TextId(Transform t)
        {
            // Looks for a dialog fade effect that drives this Text and reads its private
            // currentTextId by reflection. Otherwise it falls back to the LocalizedText key, which
            // may be null.
            var dialogText = Object.FindObjectsOfType<Assets.Scripts.Story.Dialogs.DialogTextFadeEffect>().FirstOrDefault(e => e.text == t.GetComponent<Text>());
            return dialogText != null
                ? (string) typeof(Assets.Scripts.Story.Dialogs.DialogTextFadeEffect).GetField("currentTextId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialogText)
                : t.GetComponent<LocalizedText>()?.key;
        }

        internal static IEnumerable<string> Texts(IEnumerable<Transform> objects)
        {
            foreach (var t in objects)
            {
                // Inactive objects and disabled graphics are skipped, since the player can't see
                // them.
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var graphic = t.GetComponent<UnityEngine.UI.Graphic>();
                if (graphic != null && !graphic.enabled)
                {
                    continue;
                }
                // Takes the first text found among UI Text, TextMeshPro and TextMesh; empty labels
                // are skipped.
                var label = t.GetComponent<Text>()?.text ?? t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TextMesh>()?.text;
                if (!string.IsNullOrEmpty(label))
                {
                    // An untranslated label gets its text id in brackets, so identical "NO
                    // TRANSLATION" texts can be told apart.
                    yield return t.name + ": " + label + (label == "NO TRANSLATION" ? " [" + TextId(t) + "]" : "");
                }
            }
        }

        static IEnumerable<Transform> Live()
        {
            // Every active transform in the loaded scenes; both Tap and Look search this set by
            // name or parent.
            return Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy);
        }
    }
}
