// The story content of a chapter scene, as example/data/story.json lists it by scene name: story point prefabs with their
// story objects, dialog configs, hero prefabs and the dialog views, cut scenes, animated location objects, tutorial steps and
// feature unlocks; also the tutorial view's visibility and fader parts, and what the player reads of dialogs and tutorial.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Localization;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Story;
using Assets.Scripts.Story.CutScenes;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Story.Dialogs.HeroAnimationState;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Build is the entry point and reaches every other member; Hero, TextFade, Visible, Fader and
    /// Screen are also public.
    /// </summary>
    public static class Story
    {
        /// <summary>Adds the scene's story content, if story.json has an entry for it, to the scene being built.</summary>
        public static void Build(ChapterModel model, TutorialViewWrapper tutorial, ContentUnlockController unlocks)
        {
            // The scene chosen for the case and chapter indices, as its enum name, is the key into
            // the root object of story.json.
            var scene = SceneLoader.SelectSceneForLoading(model.caseIndex, model.chapterIndex).ToString();
            // The file is read and parsed again on each call, from the data folder next to the
            // running program.
            var root = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "story.json")));
            // When the scene has no entry, or its entry is not an object, nothing is added: no
            // heroes, dialog views, cut scenes, story points, tutorial steps or unlocks, and the
            // model keeps what it had.
            if (!(root[scene] is JObject data))
            {
                return;
            }
            // Each hero id gets its own HeroViewUI set up by Hero, which throws for an id that is
            // not a HeroId name; the one array then serves as both the character and the narrative
            // hero lists.
            var heroes = data["heroes"].Values<string>().Select(id => Hero(Prefab.Create<HeroViewUI>(id), id)).ToArray();
            var container = Prefab.SceneObject<HeroesContainer>("HeroesContainer");
            container.charactersPrefabs = heroes;
            container.narrativeHeroesPrefabs = heroes;
            DialogViews();
            // The cinema effect canvas starts hidden, so it shows only when its group is shown.
            Visible(Prefab.SceneObject("CinemaEffect", typeof(Canvas)), UIVisibilityGroup.CinemaEffect, true);

            // Configs follow the order of the properties under "dialogs", and the index gives the
            // dialog number: with three entries the ids end in 1, 2 and 3, and lastUsedDialogId
            // becomes 3.
            var dialogs = ((JObject) data["dialogs"]).Properties().Select((p, i) =>
            {
                var cfg = Prefab.Create<DialogConfig>("Dialog_" + p.Name);
                // The number is cast to byte, so a 256th dialog would wrap to 0.
                cfg.id = new DialogId((byte) model.caseIndex, model.chapterIndex, (byte) (i + 1));
                Prefab.Populate(p.Value, cfg);
                return cfg;
            }).ToArray();
            model.dialogs.dialogs = dialogs;
            model.dialogs.lastUsedDialogId = (byte) dialogs.Length;
            // Cut scenes come after the configs because CutScene finds its dialog by the config
            // name "Dialog_" plus the property name; the dictionary is keyed by the cut scene's
            // property name.
            var cutScenes = ((JObject) data["cutScenes"]).Properties().ToDictionary(p => p.Name, p => CutScene(p.Name, (JObject) p.Value, dialogs));
            // The foreach cast requires each sceneObjects entry to be a JSON object.
            foreach (JObject item in data["sceneObjects"])
            {
                SceneObject(item);
            }
            // Story points come last because their objects refer to the dialogs and cut scenes
            // built above; two objects naming the same dialog or cut scene get the same
            // GameObject.
            model.story.storyPoints = data["storyPoints"].Select(point =>
            {
                var storyPoint = Prefab.Create<StoryPoint>("StoryPoint");
                storyPoint.id = point["id"].ToObject<ElementId>();
                storyPoint.name = "StoryPoint " + storyPoint.id;
                storyPoint.storyObjects = point["objects"].Select(o => StoryObject((JObject) o, dialogs, cutScenes)).ToArray();
                return storyPoint;
            }).ToArray();

            // The tutorial steps replace any steps the controller had; each is passed through
            // Serialized so its arrays, lists and strings are never null.
            tutorial.GetComponent<TutorialController>().steps = data["tutorial"].Select(t => Serialized(t.ToObject<TutorialStepDesc>())).ToArray();
            // Unlocks from the file are appended after the features already set, not put in their
            // place.
            unlocks.features = unlocks.features.Concat(data["unlocks"].Select(u => Serialized(u.ToObject<UnlockConfig>()))).ToArray();
        }

        /// <summary>
        /// The kind chooses the object. For "Dialog", the first config named "Dialog_" plus the
        /// dialog field is returned, and First throws if there is none. For "CutScene", the
        /// dictionary lookup throws on an unknown name. Any other kind, for example "X", adds the
        /// type Assets.Scripts.Story.StoryObjectX to a new object named StoryObjectX and fills it
        /// from the same JSON.
        /// </summary>
        static GameObject StoryObject(JObject json, DialogConfig[] dialogs, Dictionary<string, GameObject> cutScenes)
        {
            switch ((string) json["kind"])
            {
                case "Dialog":
                    return dialogs.First(d => d.name == "Dialog_" + json["dialog"]).gameObject;
                case "CutScene":
                    return cutScenes[(string) json["cutScene"]];
                default:
                    var type = typeof(StoryPoint).Assembly.GetType("Assets.Scripts.Story.StoryObject" + json["kind"]);
                    var go = Prefab.Create("StoryObject" + json["kind"]);
                    Prefab.Populate(json, Prefab.Add(go, type));
                    return go;
            }
        }

        /// <summary>
        /// A location object: one that plays an animator state when its story event or condition comes (each non-default
        /// state reporting its end), or one whose label shows while its conditions hold.
        /// </summary>
        static void SceneObject(JObject json)
        {
            // The kind is matched against the simple type names of the assembly that holds
            // StoryPoint; the first match wins, and an unknown kind throws.
            var type = typeof(StoryPoint).Assembly.GetTypes().First(t => t.Name == (string) json["kind"]);
            var go = Prefab.SceneObject((string) json["name"]);
            var component = Prefab.Add(go, type);
            Prefab.Populate(json, component);
            // A condition object gets a label child with the object's own name and the
            // localization key from "label". Its conditions are made null-free first, and
            // onChanged shows or hides the label. It returns early, so no Animator controller is
            // set.
            if (component is ConditionController condition)
            {
                var label = Prefab.Child(go, (string) json["name"], typeof(Text), typeof(LocalizedText));
                label.GetComponent<LocalizedText>().key = (string) json["label"];
                condition.conditions = condition.conditions.Select(Serialized).ToArray();
                condition.onChanged.AddListener(label.SetActive);
                return;
            }
            // The default animation is added with length 1 and flag true. Each other state gets
            // 0.5, flag false and its own new AnimationCompleteHandler, so no two states share an
            // instance.
            var controller = new RuntimeAnimatorController().AddState((string) json["defaultAnim"], 1f, true);
            // The names come from the "animations" strings when present, otherwise from each
            // "states" entry's animatorStateName; an entry with neither field throws.
            var states = json["animations"]?.Values<string>() ?? json["states"].Select(s => (string) s["animatorStateName"]);
            foreach (var state in states)
            {
                controller.AddState(state, 0.5f, false, ScriptableObject.CreateInstance<AnimationCompleteHandler>());
            }
            go.GetComponent<Animator>().runtimeAnimatorController = controller;
        }

        /// <summary>A cut scene: its heroes on the scene, then dialog, pause and window states, the last one reporting the cut scene complete.</summary>
        static GameObject CutScene(string name, JObject json, DialogConfig[] dialogs)
        {
            var cutScene = Prefab.Create("CutScene_" + name, typeof(Animator), typeof(StoryObjectCutScene));
            // Each listed hero becomes a HeroViewScene child named id plus "OnScene", set up like
            // the UI heroes.
            foreach (var id in json["heroes"].Values<string>())
            {
                Hero(Prefab.Child<HeroViewScene>(cutScene, id + "OnScene"), id);
            }
            // Every step waits on the trigger "Next", and each transition below also fires on
            // "Next", so the chain runs Dialog, Pause, Window, End.
            var dialog = Step<CutSceneDialog>();
            dialog.cfg = dialogs.First(d => d.name == "Dialog_" + json["dialog"]);
            var pause = Step<CutScenePause>();
            // The cast throws when pauseInMS is missing.
            pause.pauseInMS = (int) json["pauseInMS"];
            var window = Step<CutSceneShowWindow>();
            window.windowId = json["window"].ToObject<WindowID>();
            cutScene.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Dialog", 1f, true, dialog)
                .AddState("Pause", 1f, true, pause)
                .AddState("Window", 1f, true, window)
                .AddState("End", 0.5f, false, ScriptableObject.CreateInstance<CutSceneCompleteHandler>())
                .AddTransition("Dialog", "Pause", false, Prefab.If("Next"))
                .AddTransition("Pause", "Window", false, Prefab.If("Next"))
                .AddTransition("Window", "End", false, Prefab.If("Next"));
            return cutScene;
        }

        /// <summary>
        /// The trigger name matches the If("Next") conditions on the cut scene transitions.
        /// </summary>
        static T Step<T>() where T : CutSceneStateBase
        {
            var step = ScriptableObject.CreateInstance<T>();
            step.trigger = "Next";
            return step;
        }

        /// <summary>
        /// A hero with two idle poses that switch into each other (animations named after the hero), idle animations, and an
        /// emotion attachment for each emotion; its controller: Pose, left for SwitchPose or Idle on their triggers, back when played.
        /// </summary>
        public static T Hero<T>(T hero, string id) where T : HeroViewBase
        {
            // For an id "Abc" the prefix is "abc_": Idle1 then uses "abc_idle1", blinks with
            // "abc_idle1_blink" and switches with "abc_idle1_switch".
            var prefix = id.ToLowerInvariant() + "_";
            // Enum.Parse is case-sensitive here and throws for a name HeroId lacks.
            hero.id = (HeroId) Enum.Parse(typeof(HeroId), id);
            hero.heroName = id;
            hero.defaultPoseId = HeroPoseId.Idle1;
            hero.idlePoses = new[] { HeroPoseId.Idle1, HeroPoseId.Idle2 };
            // With the two poses, to = 1 - i makes Idle1 (index 0) switch to index 1 and Idle2
            // (index 1) switch to index 0.
            hero.posesDesc = new[] { HeroPoseId.Idle1, HeroPoseId.Idle2 }.Select((pose, i) => new HeroPoseDesc
            {
                id = pose,
                minDelayInSec = 2f,
                maxDelayInSec = 4f,
                staticAnimation = prefix + pose.ToString().ToLowerInvariant(),
                idleAnimations = new[] { prefix + pose.ToString().ToLowerInvariant() + "_blink" },
                transitions = new[] { new HeroPoseTranstion { to = 1 - i, anim = prefix + pose.ToString().ToLowerInvariant() + "_switch" } }
            }).ToArray();
            var emotions = hero.GetComponent<HeroEmotionView>();
            emotions.emotionsSlot = "emotion";
            emotions.emotionsSlotAux = "emotion_aux";
            // One attachment per HeroEmotion value, named "emotion_" plus the lowercased value
            // name.
            emotions.emotions = Enum.GetValues(typeof(HeroEmotion)).Cast<HeroEmotion>()
                .Select(e => new EmotionAttachment { id = e, emotionAttachment = "emotion_" + e.ToString().ToLower() }).ToArray();
            // The triggers fired on completion, PoseSwitched and IdlePlayed, are the conditions of
            // the transitions back to Pose.
            var switchPose = ScriptableObject.CreateInstance<HeroIdleSwitchPose>();
            switchPose.triggerOnComplete = "PoseSwitched";
            var idle = ScriptableObject.CreateInstance<HeroIdleState>();
            idle.triggerOnComplete = "IdlePlayed";
            hero.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Pose", 1f, true, ScriptableObject.CreateInstance<HeroPoseState>())
                .AddState("SwitchPose", 1f, false, switchPose)
                .AddState("Idle", 1f, false, idle)
                .AddTransition("Pose", "SwitchPose", false, Prefab.If("SwitchPose"))
                .AddTransition("Pose", "Idle", false, Prefab.If("PlayIdle"))
                .AddTransition("SwitchPose", "Pose", false, Prefab.If("PoseSwitched"))
                .AddTransition("Idle", "Pose", false, Prefab.If("IdlePlayed"));
            return hero;
        }

        /// <summary>DialogController with its four views, each hidden until a dialog shows in it: hero slots, name plates, text, a full-screen tap.</summary>
        static void DialogViews()
        {
            // The three normal views share NormalView; the cut scene view is built here instead
            // and has no hero slots.
            var controller = Prefab.SceneObject<DialogController>("DialogController");
            var root = controller.gameObject;
            controller.normalDialogView = NormalView(root, "NormalDialog", UIVisibilityGroup.DialogHUDCharacter);
            // Both narrative views use the DialogHUDNarrative group, so showing or hiding that
            // group affects both.
            controller.narrativeDialogViewBottom = NormalView(root, "NarrativeDialog", UIVisibilityGroup.DialogHUDNarrative);
            controller.advancedNarrativeDialogView = NormalView(root, "AdvancedNarrativeDialog", UIVisibilityGroup.DialogHUDNarrative);
            var scene = Prefab.Child<DialogViewScene>(root, "SceneDialog");
            scene.uiGroup = UIVisibilityGroup.DialogHUDScene;
            // The view starts in the Visible state, and its GameObject is deactivated only after
            // its text, name plates and tap button have been added.
            Visible(scene.gameObject, scene.uiGroup, false);
            scene.textEffect = TextEffect(scene.gameObject);
            scene.uiContent = NamePlates(scene.gameObject);
            Prefab.Button(scene.gameObject, "OnDialogTap", scene.OnDialogTap);
            scene.gameObject.SetActive(false);
            controller.cutSceneDialogView = scene;
        }

        static DialogView NormalView(GameObject parent, string name, UIVisibilityGroup group)
        {
            var view = Prefab.Child<DialogView>(parent, name);
            view.uiGroup = group;
            // startHidden is false, so the controller has no Init state; the view is kept hidden
            // by the SetActive(false) at the end instead.
            Visible(view.gameObject, group, false);
            view.heroSlotLeft = Prefab.Child(view.gameObject, "HeroSlotLeft");
            view.heroSlotRight = Prefab.Child(view.gameObject, "HeroSlotRight");
            view.textEffect = TextEffect(view.gameObject);
            view.uiContent = NamePlates(view.gameObject);
            Prefab.Button(view.gameObject, "OnDialogTap", view.OnDialogTap);
            view.gameObject.SetActive(false);
            return view;
        }

        /// <summary>The text that fades in: its "Play" state reports the end of the effect.</summary>
        static DialogTextFadeEffect TextEffect(GameObject view)
        {
            // The "Text" child holds both the Text and the effect, and the effect is pointed at
            // that Text.
            var effect = Prefab.Child(view, "Text", typeof(Text), typeof(DialogTextFadeEffect)).GetComponent<DialogTextFadeEffect>();
            effect.text = effect.GetComponent<Text>();
            effect.GetComponent<Animator>().runtimeAnimatorController = TextFade();
            return effect;
        }

        /// <summary>The fading text's controller: its "Play" state reports the end of the effect.</summary>
        public static RuntimeAnimatorController TextFade()
        {
            // Wait has length 0. Play is reached on the "Play" condition by a transition whose
            // source is given as null rather than a named state. Play then goes back to Wait with
            // flag true and no condition, so the effect can play again.
            return new RuntimeAnimatorController()
                .AddState("Wait", 0f, false)
                .AddState("Play", 0.5f, false, ScriptableObject.CreateInstance<AnimationCompleteHandler>())
                .AddTransition(null, "Play", false, Prefab.If("Play")).AddTransition("Play", "Wait", true);
        }

        /// <summary>The speaker's name plate on each side, shown with the name of the hero who speaks there.</summary>
        static List<HeroModel> NamePlates(GameObject view)
        {
            // Left comes before right, so index 0 of the list is the left plate and index 1 the
            // right.
            return new[] { HeroAnimationAlign.Left, HeroAnimationAlign.Right }.Select(align =>
            {
                var plate = Prefab.Child(view, "NamePlate" + align);
                var name = Prefab.Child<Text>(plate, "Name" + align);
                var model = new HeroModel { id = align, setupName = new UnityEventString(), active = new UnityEventBool() };
                // The setupName event writes the speaker's name into the plate's Text, and the
                // active event shows or hides the whole plate; the plate starts hidden.
                model.setupName.AddListener(text => name.text = text);
                model.active.AddListener(plate.SetActive);
                plate.SetActive(false);
                return model;
            }).ToList();
        }

        /// <summary>
        /// Makes the object a UI group the code shows and hides: Visible -> Hiding -> Hidden -> Showing -> Visible, the two
        /// moves reporting their end; a group that starts hidden first sets its bools so.
        /// </summary>
        public static void Visible(GameObject go, UIVisibilityGroup group, bool startHidden, params StateMachineBehaviour[] onShown)
        {
            // An existing UIVisibilityController is reused. Either way its groups become this one
            // group only.
            var visibility = go.GetComponent<UIVisibilityController>() ?? (UIVisibilityController) Prefab.Add(go, typeof(UIVisibilityController));
            visibility.groups = new[] { group };
            var controller = new RuntimeAnimatorController();
            if (startHidden)
            {
                // The Init state has length 0; on entry it sets ScheduledHidden and Hidden to
                // true, then moves straight to Hidden. It is added before the other states.
                controller.AddState("Init", 0f, false, SetBool("ScheduledHidden"), SetBool("Hidden")).AddTransition("Init", "Hidden", true);
            }
            // The onShown behaviours run in the Visible state. Leaving Hidden needs
            // ScheduledHidden to be false, so clearing that bool shows the group.
            go.GetComponent<Animator>().runtimeAnimatorController = controller
                .AddState("Visible", 1f, true, onShown)
                .AddState("Hiding", 0.3f, false, ScriptableObject.CreateInstance<AnimationCompleteHandler>())
                .AddState("Hidden", 1f, true)
                .AddState("Showing", 0.3f, false, ScriptableObject.CreateInstance<AnimationCompleteHandler>())
                .AddTransition("Visible", "Hiding", false, Prefab.If("ScheduledHidden"))
                .AddTransition("Hiding", "Hidden", true)
                .AddTransition("Hidden", "Showing", false, Prefab.Not("ScheduledHidden"))
                .AddTransition("Showing", "Visible", true);
        }

        /// <summary>The tutorial's fader: its own UI group, a container for the masks, and the mask prefabs cut around anchors.</summary>
        public static TutorialFader Fader(GameObject view)
        {
            var fader = Prefab.Child(view, "Fader", typeof(Image), typeof(TutorialFader));
            // The fader is its own TutorialFader group and starts hidden.
            Visible(fader, UIVisibilityGroup.TutorialFader, true);
            var component = fader.GetComponent<TutorialFader>();
            component.container = Prefab.Child(fader, "Masks", typeof(RectTransform));
            // The masks are separate objects made with Create, not children of the fader; each has
            // an Image child named Decor.
            component.rectMaskPrefab = Mask("MaskRect");
            component.circleMaskPrefab = Mask("MaskRound");
            component.rectEmptyMaskPrefab = Mask("MaskEmpty");
            return component;
        }

        static TutorialMask Mask(string name)
        {
            var mask = Prefab.Create(name, typeof(RectTransform), typeof(TutorialMask)).GetComponent<TutorialMask>();
            mask.decor = Prefab.Child(mask.gameObject, "Decor", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            return mask;
        }

        /// <summary>What the player reads of the dialog and tutorial views on screen: their texts, tap buttons and highlighted anchors.</summary>
        public static string Screen()
        {
            // A view is listed when an active DialogTextFadeEffect sits under it.
            // Object.FindObjectsOfType skips inactive objects, so a view whose GameObject is still
            // deactivated is not listed.
            var text = new StringBuilder();
            foreach (var effect in Object.FindObjectsOfType<DialogTextFadeEffect>())
            {
                var view = effect.transform.parent.gameObject;
                var visibility = view.GetComponent<UIVisibilityController>();
                // A view is skipped when its Animator's Hidden bool is true; a view without a
                // visibility controller is always listed.
                if (visibility != null && visibility.GetComponent<Animator>().GetBool("Hidden"))
                {
                    continue;
                }
                // Only buttons active in the hierarchy are named, so hidden buttons are left out
                // of what the player sees.
                var buttons = view.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name);
                text.AppendLine("story " + view.name + " buttons: " + string.Join(", ", buttons));
                foreach (var label in Player.Texts(view.GetComponentsInChildren<Transform>()))
                {
                    text.AppendLine("  " + label);
                }
                foreach (var mask in view.GetComponentsInChildren<TutorialMask>())
                {
                    text.AppendLine("  highlight " + mask.name);
                }
            }
            return text.ToString();
        }

        /// <summary>A plain serialized value as Unity's serializer gives it: arrays, lists and strings never null.</summary>
        static T Serialized<T>(T value)
        {
            // The value is boxed once so that anything InitFields sets on a struct lands in the
            // same box that is cast back; a reference type stays the same object.
            object boxed = value;
            Serializer.InitFields(boxed);
            return (T) boxed;
        }

        static UpdateBoolOnEnter SetBool(string name)
        {
            // The behaviour sets the named bool to true.
            var behaviour = ScriptableObject.CreateInstance<UpdateBoolOnEnter>();
            behaviour.fieldName = name;
            behaviour.value = true;
            return behaviour;
        }
    }
}
