// Builds the HeroViewer scene: the viewer with its buttons and labels, and one hero prefab per hero to browse.
using System.Linq;
using Assets.Scripts.Story.Dialogs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Build fills the viewer; Label and Hero are its helpers.
    /// </summary>
    public static class HeroViewerScene
    {
        /// <summary>
        /// This order becomes the order of viewer.heroesPrefabs.
        /// </summary>
        static readonly HeroId[] Heroes = { HeroId.Poirot, HeroId.Teri, HeroId.Gordon };

        public static void Build()
        {
            // The Canvas on the viewer's own object is the root that the Text children render
            // under.
            var viewer = Prefab.SceneObject("HeroViewer", typeof(Canvas), typeof(HeroViewer)).GetComponent<HeroViewer>();
            viewer.heroSlot = Prefab.Child(viewer.gameObject, "HeroSlot", typeof(RectTransform));
            viewer.heroesPrefabs = Heroes.Select(Hero).ToArray();
            foreach (var action in new UnityAction[] { viewer.SwitchToPreviousCharacter, viewer.SwitchToNextCharacter, viewer.SwitchPose,
                viewer.SwitchEmotion, viewer.DecreaseScale, viewer.IncreaseScale })
            {
                // Each button is named after its action's method through action.Method.Name, for
                // example SwitchPose.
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
            // Each listener captures its own Text, so each event updates only its own label.
            ev.AddListener(value => text.text = value);
        }

        /// <summary>The story's hero prefab, kept inactive as the viewer instantiates it.</summary>
        static HeroViewUI Hero(HeroId id)
        {
            // The prefab name and the hero name both come from the id's enum name, for example
            // Poirot.
            var hero = Story.Hero(Prefab.Create<HeroViewUI>(id.ToString()), id.ToString());
            // Deactivated before Done, so the stored prefab stays inactive.
            hero.gameObject.SetActive(false);
            return Prefab.Done(hero);
        }
    }
}
