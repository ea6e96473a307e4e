/*
 * UI variant of the hero view, requiring a SkeletonGraphic and adding no behaviour.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using Spine.Unity;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(SkeletonGraphic))]
    public class HeroViewUI : HeroViewBase
    {
        
    }
}
