/*
 * A hero view placed in the scene. While enabled, it answers the synchronous SyncHeroViewScene
 * query by adding itself to the event's list.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using Newtonsoft.Json.Utilities;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Story.Dialogs
{
    public class SyncHeroViewScene
    {
        /// <summary>
        /// Starts empty; each enabled HeroViewScene appends itself when the query is broadcast.
        /// </summary>
        public List<HeroViewScene> heroes = new List<HeroViewScene>();
    }

    [RequireComponent(typeof(SkeletonAnimation))]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(SceneStoryObject))]
    public class HeroViewScene : HeroViewBase
    {
        void OnEnable()
        {
            EventManager.Subscribe<SyncHeroViewScene>(OnSyncHeroViewScene);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<SyncHeroViewScene>(OnSyncHeroViewScene);
        }

        void OnSyncHeroViewScene(SyncHeroViewScene ev)
        {
            ev.heroes.Add(this);
        }
    }
}
