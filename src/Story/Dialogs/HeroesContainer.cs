/*
 * Inspector-set holder of two arrays of UI hero prefabs, narrative heroes and characters, both
 * marked NotNull.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs
{
    public class HeroesContainer : MonoBehaviour
    {
        [NotNull]
        public HeroViewUI[] narrativeHeroesPrefabs;

        [NotNull]
        public HeroViewUI[] charactersPrefabs;
    }
}
