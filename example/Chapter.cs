// Builds a chapter scene as the Unity scene holds it: chapter model with its levels, controllers, field, location with pins, camera.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Story;
using Assets.Scripts.Story.Dialogs;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Build is the only public method; the other methods each make one part of the scene for it,
    /// and they share no state but the PinSpacing constant.
    /// </summary>
    public static class Chapter
    {
        /// <summary>
        /// Horizontal gap between neighbouring level pins. The location bounds and both door pins
        /// are multiples of it, so changing it moves them all in step; for example, the pin at
        /// index 3 sits at x = 6.
        /// </summary>
        const float PinSpacing = 2f;

        /// <summary>
        /// Game registers this once per chapter scene. The model and its levels are built before
        /// the location and controllers, and Prefab.Activate comes only after every object has been
        /// made and wired.
        /// </summary>
        public static void Build(CaseId caseId, byte chapterIndex)
        {
            // The JSON entry is found by the same scene name that Game registers this builder
            // under.
            var data = Load(SceneLoader.SelectSceneForLoading(caseId, chapterIndex).ToString());

            var camera = Prefab.SceneObject<CameraMotionController>("Main Camera").GetComponent<Camera>();
            // The MainCamera tag is what Camera.main looks up.
            camera.gameObject.tag = "MainCamera";
            // Kept equal to the single key of the cameraSize curve that BuildLocation sets.
            camera.orthographicSize = 5.12f;
            camera.transform.position = new Vector3(0f, 0f, -10f);

            var model = Prefab.SceneObject<ChapterModel>("ChapterModel");
            model.caseIndex = caseId;
            model.chapterIndex = chapterIndex;
            // Story, dialogs and levels are assigned after Populate, so they always point at the
            // children created here.
            Prefab.Populate(data["model"], model);
            model.story = Prefab.Child<StoryCollection>(model.gameObject, "Story");
            model.dialogs = Prefab.Child<DialogsCollection>(model.gameObject, "Dialogs");
            model.levels = Prefab.Child<LevelsCollection>(model.gameObject, "Levels");
            model.levels.levels = Levels(data);

            BuildLocation(chapterIndex);

            Prefab.SceneObject<PinsTouchHandler>("PinsTouchHandler");
            Prefab.SceneObject<GameController>("GameController");
            Prefab.SceneObject<LevelController>("LevelController");
            BuildField();
            Prefab.SceneObject<PowerUps>("PowerUps");
            Prefab.SceneObject("FeatureZone", typeof(RectTransform), typeof(FeatureZone));
            // Six special tile types each add a flat 100 to the score bonus table.
            Prefab.SceneObject<ScoreController>("ScoreController").specialTileScoreBonus =
                new[] { TileType.Locked, TileType.Flower, TileType.Freezing, TileType.Rabbit, TileType.TimerBonus, TileType.Hidden }
                    .Select(t => new SpecialTileScoreBonus { type = t, scoreBonus = 100 }).ToArray();
            Prefab.SceneObject<ContentLoader>("ContentLoader");
            var tutorial = Prefab.SceneObject<TutorialController>("TutorialController").GetComponent<TutorialViewWrapper>();
            // The wrapper's view points into the prefab just built, not into a spawned copy.
            tutorial.viewPrefab = TutorialView();
            tutorial.view = tutorial.viewPrefab.GetComponent<TutorialView>();
            var unlocks = Prefab.SceneObject<ContentUnlockController>("ContentUnlockController");
            // The unlocks are populated before Story.Build receives them together with the model
            // and the tutorial.
            Prefab.Populate(data["unlocks"], unlocks);
            Story.Build(model, tutorial, unlocks);
            Prefab.Activate();
        }

        /// <summary>The entry of example/data/chapters.json that lists this scene.</summary>
        static JObject Load(string scene)
        {
            // The file is read and parsed again on each Build call; nothing is cached.
            var root = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "chapters.json")));
            // First throws InvalidOperationException when no chapter lists the scene, and Cast
            // throws if an entry is not an object. A scene listed under two chapters resolves to
            // the earlier one.
            return root["chapters"].Cast<JObject>().First(c => c["scenes"].Values<string>().Contains(scene));
        }

        /// <summary>Level prefabs with the fields a designer entered; tile set weights and generation settings shared.</summary>
        static Level[] Levels(JObject data)
        {
            // One tile set and one generation settings object are shared by reference by every
            // level.
            var tileSet = Prefab.Create<TileSetSettings>("TileSet");
            Prefab.Populate(data["tileSet"], tileSet);
            var generation = Prefab.Create<FieldGenerationSettings>("FieldGeneration");
            Prefab.Populate(data["fieldGeneration"], generation);
            return data["levels"].Select((json, i) =>
            {
                // D2 pads the 1-based number: index 0 gives Level01 and index 9 gives Level10.
                var level = Prefab.Create<Level>($"Level{i + 1:D2}");
                // The shared defaults go in before Populate fills the level from its own JSON.
                level.tileSetPrefab = tileSet;
                level.fieldGenerationSettings = generation;
                Prefab.Populate(json, level);
                if (json["tileSet"] != null)
                {
                    // The override is a new TileSetSettings filled only from the level's own
                    // tileSet object. It is not copied from the shared one, which stays as it was
                    // for the other levels.
                    Prefab.Populate(json["tileSet"], level.tileSetPrefab = Prefab.Create<TileSetSettings>($"TileSet{i + 1:D2}"));
                }
                // Layout must be set by this point; a null layout makes this foreach throw.
                foreach (var tile in level.layout)
                {
                    // A missing predefined list becomes an empty array, so every tile holds a
                    // non-null array.
                    tile.predefinedInfos = tile.predefinedInfos ?? new PredefinedTileInfo[0];
                }
                // A level without clues gets an empty features array rather than null. The nth
                // clue gets the children ClueItem{n} and ClueTarget{n}, counted from 1.
                level.features = (json["clues"] ?? new JArray()).Select((clue, n) =>
                {
                    var item = Prefab.Child<ClueItem>(level.gameObject, "ClueItem" + (n + 1));
                    // The target is created and linked before Populate fills the item from the
                    // clue's JSON.
                    item.target = Prefab.Child<ClueTarget>(level.gameObject, "ClueTarget" + (n + 1));
                    Prefab.Populate(clue, item);
                    return (FieldObject) item;
                }).ToArray();
                if (json["feature"] != null)
                {
                    // Only levels whose JSON has a feature object get a goal panel; the others
                    // keep whatever Populate left.
                    level.featurePrefabUI = FeatureUI(level.type, (JObject) json["feature"]);
                }
                return level;
            }).ToArray();
        }

        /// <summary>The goal panel of a collect level: its view component, letter slots or puzzle pieces.</summary>
        static GameObject FeatureUI(LevelType type, JObject json)
        {
            // A view name in the JSON is looked up in CollectPuzzle's assembly and namespace, so
            // "view": "X" resolves to that namespace plus ".X". Without a name, CollectLetters and
            // CollectNumbers levels use those views and every other level type uses CollectPuzzle.
            var view = json["view"] != null ? typeof(CollectPuzzle).Assembly.GetType(typeof(CollectPuzzle).Namespace + "." + json["view"])
                : type == LevelType.CollectLetters ? typeof(CollectLetters)
                : type == LevelType.CollectNumbers ? typeof(CollectNumbers) : typeof(CollectPuzzle);
            // The panel is named after the level type; for example, a CollectLetters level gives
            // an object called CollectLetters.
            var ui = Prefab.Create(type.ToString(), typeof(RectTransform), typeof(GridLayoutGroup), view);
            // Each chosen view must derive from CollectPuzzleBase, or GetComponent returns null
            // here.
            var component = ui.GetComponent<CollectPuzzleBase>();
            Prefab.Populate(json, component);
            var slot = Prefab.Create("LetterSlot", typeof(CollectLettersSlot));
            Prefab.Child<TextMeshProUGUI>(slot, "Letter");
            // With ?., both the SetValue call and its Prefab.Done argument run only when the view
            // type has a public slotPrefab field. The slot is built in every case.
            view.GetField("slotPrefab")?.SetValue(component, Prefab.Done(slot.GetComponent<CollectLettersSlot>()));
            // A missing pieces value casts to a null int? and gives no pieces. "pieces": 3 adds
            // Piece1, Piece2 and Piece3, each with an Image and a PuzzleElement.
            for (var i = 0; i < ((int?) json["pieces"] ?? 0); i++)
            {
                Prefab.Child(ui, "Piece" + (i + 1), typeof(Image), typeof(PuzzleElement));
            }
            // BossView adds parts only to the two boss views and leaves every other view as it is.
            LevelHud.BossView(component);
            return Prefab.Done(ui.transform).gameObject;
        }

        static void BuildField()
        {
            // Field, matching controller and scaler share one object, and the field is linked to
            // that matching controller.
            var field = Prefab.SceneObject("Field", typeof(Field), typeof(TileMatchingController), typeof(FieldScaler));
            var matching = field.GetComponent<TileMatchingController>();
            field.GetComponent<Field>().matchingController = matching;
            // Two match slots sit at x = -1 and x = 1, both at y = 7.5, each 1.14 by 1.74, the
            // same size as the tile collider in Managers.
            matching.matchSlots = new[] { -1f, 1f }.Select((x, i) => Rect(field, "MatchSlot" + (i + 1), new Vector2(x, 7.5f), new Vector2(1.14f, 1.74f))).ToArray();
            // The viewport is centred at (0, -0.5) and is 9 wide and 12 tall.
            field.GetComponent<FieldScaler>().viewPort = Rect(field, "ViewPort", new Vector2(0f, -0.5f), new Vector2(9f, 12f));
        }

        /// <summary>
        /// Only anchoredPosition and sizeDelta are set; anchors and pivot stay as Prefab.Child
        /// makes them.
        /// </summary>
        static RectTransform Rect(GameObject parent, string name, Vector2 position, Vector2 size)
        {
            var rect = Prefab.Child<RectTransform>(parent, name);
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        /// <summary>The room with 24 level pins left to right, door pins at the ends, its scroll view and touch handler.</summary>
        static void BuildLocation(byte chapterIndex)
        {
            var location = Prefab.SceneObject<Location>("Location");
            // With spacing 2, the box is centred at x = 23 and is 56 wide, so it spans x = -5 to
            // 51. That covers the back door at -3 and the forward door at 49 with 2 to spare on
            // each side.
            var bounds = Prefab.Child<BoxCollider2D>(location.gameObject, "Bounds");
            bounds.offset = new Vector2(PinSpacing * 11.5f, 0f);
            bounds.size = new Vector2(PinSpacing * 28f, 10.24f);
            // The same collider serves as both the default bounds and the camera bounds.
            location.defaultBound = bounds;
            location.cameraBounds = bounds;
            // Each curve has a single key, so it yields a constant: camera Y of 0 and size of 5.12
            // wherever it is evaluated.
            location.cameraPositionY = new AnimationCurve(new Keyframe(0f, 0f));
            location.cameraSize = new AnimationCurve(new Keyframe(0f, 5.12f));

            // One pin view prefab is shared by every pin.
            var pinView = PinView();
            // Level pin i is named Pin{i+1}, padded to two digits, at x = 2i. With the 24 levels
            // the summary names, the last is Pin24 at x = 46.
            var pins = Enumerable.Range(0, GameplaySettings.levelsCountInChapter)
                .Select(i => (name: $"Pin{i + 1:D2}", type: PinType.Level, index: i, x: PinSpacing * i)).ToList();
            // The first chapter gets no back door.
            if (chapterIndex > 0)
            {
                // Door pins carry level index -1. The back door sits 1.5 spacings left of the
                // first pin, at x = -3.
                pins.Add(("DoorPrevious", PinType.DoorPrevious, -1, -PinSpacing * 1.5f));
            }
            // A byte plus an int is int arithmetic, so this comparison cannot wrap at 255.
            var lastChapter = chapterIndex + 1 == GameplaySettings.chaptersCountInCase;
            // The last chapter of a case gets a door to the next case instead of to the next
            // chapter; both doors sit at x = 49.
            pins.Add(lastChapter ? ("DoorToNextCase", PinType.DoorToNextCase, -1, PinSpacing * 24.5f) : ("DoorNext", PinType.DoorNext, -1, PinSpacing * 24.5f));
            foreach (var p in pins)
            {
                var pin = Prefab.Child<Pin>(location.gameObject, p.name);
                pin.type = p.type;
                pin.levelIndex = p.index;
                // Tails cycle through four types by level index, so index 5 gives type 1. Door
                // pins clamp -1 to 0 and get type 0. PinView builds exactly four tails, types 0 to
                // 3.
                pin.selectedTailType = (TailType) (Math.Max(p.index, 0) % 4);
                pin.pinViewPrefab = pinView;
                // Pins alternate below and above the line: even indices at y = -1.5 and odd ones
                // at 1.5. In C#, -1 % 2 is -1, so door pins sit at 1.5.
                pin.transform.localPosition = new Vector3(p.x, p.index % 2 == 0 ? -1.5f : 1.5f, 0f);
                // Each pin gets a 3D box collider of 1.2 by 1.2 by 0.2.
                pin.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.2f, 0.2f);
                if (p.type == PinType.Level)
                {
                    // Only level pins get a camera marker, looked up from their level index.
                    pin.gameObject.AddComponent<CameraMarker>().markerId = CameraMotion.FindMarkerForPin(p.index);
                }
            }

            Prefab.SceneObject<LocationController>("LocationController");
            var scroll = Prefab.SceneObject<LocationScroller>("LocationScroll");
            // A ScrollRect must already be on the scroller's object; otherwise scrollRect is null
            // and the wiring below throws.
            var scrollRect = scroll.GetComponent<ScrollRect>();
            scroll.content = Prefab.Child<LocationScrollContent>(scroll.gameObject, "Content");
            scrollRect.content = scroll.content.GetComponent<RectTransform>();
            // Vertical scrolling is turned off; the horizontal setting stays as the component had
            // it.
            scrollRect.vertical = false;
            scrollRect.onValueChanged.AddListener(scroll.OnScrollChanged);
            // toggleScroll enables or disables the ScrollRect component itself.
            scroll.toggleScroll.AddListener(enabled => scrollRect.enabled = enabled);
        }

        /// <summary>The pin's view: stars, tails, level number, and an animator with a state per PinState.</summary>
        static GameObject PinView()
        {
            var view = Prefab.Create<PinView>("PinView");
            // One star renderer per possible star, named Star1 up to Star{maxStarsPerLevel}.
            view.stars = Enumerable.Range(1, GameplaySettings.maxStarsPerLevel).Select(i => Prefab.Child<SpriteRenderer>(view.gameObject, "Star" + i)).ToArray();
            view.tails = Enumerable.Range(0, 4).Select(i =>
            {
                // Tail children are named "Tail" plus the TailType name.
                var tail = Prefab.Child<PinTail>(view.gameObject, "Tail" + (TailType) i);
                tail.type = (TailType) i;
                return tail;
            }).ToArray();
            view.levelIndexUpdated.AddListener(Prefab.Child<TextMeshPro>(view.gameObject, "Number").SetText);
            var nextCase = Prefab.Child(view.gameObject, "NextCaseLabel");
            // The next-case label starts hidden until showNextCaseLabel turns it on.
            nextCase.SetActive(false);
            view.showNextCaseLabel.AddListener(nextCase.SetActive);

            // This behaviour, with fieldName PlayEffect, is attached to the Effect state below.
            var reset = ScriptableObject.CreateInstance<UpdateBoolOnExit>();
            reset.fieldName = "PlayEffect";
            // Guards: Door needs Door. Unknown needs Unknown and not Door. Effect needs
            // PlayEffect, then returns to Idle. Locked needs Locked, not Unknown and not
            // PlayEffect. Unlocked needs Locked, Door and PlayEffect all unset. For example, with
            // both Locked and PlayEffect set, Locked's guard fails and Effect's holds.
            var controller = new RuntimeAnimatorController()
                .AddState("Idle", 0f, false)
                .AddState("Door", 0.5f, true).AddTransition(null, "Door", false, Prefab.If("Door"))
                .AddState("Unknown", 0.5f, true).AddTransition(null, "Unknown", false, Prefab.If("Unknown"), Prefab.Not("Door"))
                .AddState("Effect", 0.5f, false, reset).AddTransition(null, "Effect", false, Prefab.If("PlayEffect")).AddTransition("Effect", "Idle", true)
                .AddState("Locked", 0.5f, true).AddTransition(null, "Locked", false, Prefab.If("Locked"), Prefab.Not("Unknown"), Prefab.Not("PlayEffect"))
                .AddState("Unlocked", 0.5f, true).AddTransition(null, "Unlocked", false, Prefab.Not("Locked"), Prefab.Not("Door"), Prefab.Not("PlayEffect"));
            view.GetComponent<Animator>().runtimeAnimatorController = controller;
            return Prefab.Done(view).gameObject;
        }

        /// <summary>The tutorial's view: hero slots, text, arrow, fader, and the full-screen tap handler.</summary>
        static GameObject TutorialView()
        {
            var view = Prefab.Create<TutorialView>("TutorialView");
            view.textEffect = Prefab.Child<DialogTextFadeEffect>(view.gameObject, "Text");
            // The text fade controller comes from Story.
            view.textEffect.GetComponent<Animator>().runtimeAnimatorController = Story.TextFade();
            view.uiArrow = Prefab.Child<TutorialArrow>(view.gameObject, "Arrow");
            view.fader = Story.Fader(view.gameObject);
            Story.Visible(view.gameObject, Assets.Scripts.UI.UIVisibilityGroup.TutorialView, true);
            // The tap handler is the button's object; the CanvasGroup wired below is added to it.
            view.tapHandler = Prefab.Button(view.gameObject, "OnScreenTap", view.OnScreenTap).gameObject;
            // A step that ends on a screen tap makes the full-screen catcher take every touch; others let touches through to their anchor.
            view.completeByScreenTap.AddListener((UnityEngine.Events.UnityAction<bool>) Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>),
                view.tapHandler.AddComponent<CanvasGroup>(), "set_blocksRaycasts"));
            return Prefab.Done(view).gameObject;
        }
    }
}
