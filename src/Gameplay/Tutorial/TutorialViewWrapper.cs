/*
 * Instantiates the view prefab on Awake and keeps the first TutorialView found in the new instance
 * or its children.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
    public class TutorialViewWrapper : MonoBehaviour
    {
        [NotNull] public GameObject viewPrefab;
        [HideInInspector] public TutorialView view;

        private void Awake()
        {
            view = Instantiate(viewPrefab).GetComponentInChildren<TutorialView>();
        }
    }
}
