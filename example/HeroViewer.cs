// Builds the HeroViewer scene: the viewer with its buttons and labels, and one hero prefab per hero to browse.
using System.Linq;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Story.Dialogs.HeroAnimationState;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static class HeroViewerScene
    {
        static readonly HeroId[] Heroes = { HeroId.Poirot, HeroId.Teri, HeroId.Gordon };

        public static void Build()
        {
            var viewer = Prefab.SceneObject("HeroViewer", typeof(Canvas), typeof(HeroViewer)).GetComponent<HeroViewer>();
            viewer.heroSlot = Prefab.Child(viewer.gameObject, "HeroSlot", typeof(RectTransform));
            viewer.heroesPrefabs = Heroes.Select(Hero).ToArray();
            foreach (var action in new UnityAction[] { viewer.SwitchToPreviousCharacter, viewer.SwitchToNextCharacter, viewer.SwitchPose,
                viewer.SwitchEmotion, viewer.DecreaseScale, viewer.IncreaseScale })
            {
                Prefab.Button(viewer.gameObject, action.Method.Name, action);
            }
            Label(viewer.updateHeroName, viewer.gameObject, "HeroName");
            Label(viewer.updateHeroEmotion, viewer.gameObject, "HeroEmotion");
            Label(viewer.updateHeroAnimationName, viewer.gameObject, "HeroAnimation");
            Prefab.Activate();
        }

        static void Label(UnityEvent<string> ev, GameObject parent, string name)
        {
            var text = Prefab.Child<Text>(parent, name);
            ev.AddListener(value => text.text = value);
        }

        /// <summary>
        /// A hero with two idle poses (each a static animation, an idle animation and a transition to the other) and three emotions;
        /// its controller: Pose, left for SwitchPose or Idle on their triggers, both going back to Pose when played.
        /// </summary>
        static HeroViewUI Hero(HeroId id)
        {
            var hero = Prefab.Create(id.ToString(), typeof(SkeletonGraphic), typeof(HeroViewUI)).GetComponent<HeroViewUI>();
            var prefix = id.ToString().ToLowerInvariant() + "_";
            hero.id = id;
            hero.heroName = "hero_name_" + prefix.TrimEnd('_');
            hero.defaultPoseId = HeroPoseId.Idle1;
            hero.idlePoses = new[] { HeroPoseId.Idle1, HeroPoseId.Idle2 };
            hero.posesDesc = new[] { HeroPoseId.Idle1, HeroPoseId.Idle2 }.Select((pose, i) => new HeroPoseDesc
            {
                id = pose,
                minDelayInSec = 2f,
                maxDelayInSec = 4f,
                staticAnimation = prefix + pose.ToString().ToLowerInvariant(),
                idleAnimations = new[] { prefix + pose.ToString().ToLowerInvariant() + "_blink" },
                transitions = new[] { new HeroPoseTranstion { to = 1 - i, anim = prefix + pose.ToString().ToLowerInvariant() + "_to_idle" + (2 - i) } }
            }).ToArray();
            var emotions = hero.GetComponent<HeroEmotionView>();
            emotions.emotionsSlot = "emotion";
            emotions.emotionsSlotAux = "emotion_aux";
            emotions.initialEmotion = HeroEmotion.Neutral1;
            emotions.emotions = new[] { HeroEmotion.Neutral1, HeroEmotion.Happy1, HeroEmotion.Sad1 }
                .Select(e => new EmotionAttachment { id = e, emotionAttachment = e.ToString().ToLowerInvariant() }).ToArray();
            hero.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("Pose", 1f, true, ScriptableObject.CreateInstance<HeroPoseState>())
                .AddState("SwitchPose", 1f, false, ScriptableObject.CreateInstance<HeroIdleSwitchPose>())
                .AddState("Idle", 1f, false, ScriptableObject.CreateInstance<HeroIdleState>())
                .AddTransition("Pose", "SwitchPose", false, Prefab.If("SwitchPose"))
                .AddTransition("Pose", "Idle", false, Prefab.If("PlayIdle"))
                .AddTransition("SwitchPose", "Pose", true)
                .AddTransition("Idle", "Pose", true);
            hero.gameObject.SetActive(false);
            return Prefab.Done(hero);
        }
    }
}
