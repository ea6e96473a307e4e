/*
 * Shop window that lists purchasable store packages for one consumable type. Start shows a list
 * built from whatever the service currently holds, then queues three refresh attempts on the
 * window's executor. Each attempt is gated by a condition built from IsPurchaseAvailable. An
 * attempt hides the not-available message, shows loading, runs CmdUpdatePackages, rebuilds the
 * list and hides loading. The executor is disposed together with the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Executor.Conditions;
using JetBrains.Annotations;
using DaltavikGames.Unity.Helpers.IAPPackages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.InAppShop
{
    public class InAppShopWindow : Window
    {
        [NotNull]
        public InAppShopElement elementPrefab;

        [NotNull]
        public RectTransform content;

        public ConsumableType consumableType;
        public UnityEventBool arePackgesNotAvailable;
        public UnityEventBool showLoadingAnimation;

        /// <summary>
        /// The number of refresh attempts FetchPackages queues in one call.
        /// </summary>
        private const int totalFetchingTries = 3;

        private readonly List<InAppShopElement> elements = new List<InAppShopElement>();

        private readonly Executor executor = new Executor("InAppShopWindow");

        protected override void Start()
        {
            base.Start();
            showLoadingAnimation.Invoke(false);
            UpdatePackagesList();
            // The list is built once before any refresh, so packages already held show
            // immediately.
            FetchPackages();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            executor.Dispose();
        }

        public void FetchPackages()
        {
            // All attempts are queued in this loop at once; each one carries its own condition.
            for (var i = 0; i < totalFetchingTries; ++i)
            {
                var cmdSequence = new CmdSequence();
                cmdSequence.AddCommand(new CmdInvokeUnityAction<bool>(arePackgesNotAvailable.Invoke, false));
                cmdSequence.AddCommand(new CmdInvokeUnityAction<bool>(showLoadingAnimation.Invoke, true));
                cmdSequence.AddCommand(new CmdUpdatePackages());                
                cmdSequence.AddCommand(new CmdInvokeUnityAction(UpdatePackagesList));
                cmdSequence.AddCommand(new CmdInvokeUnityAction<bool>(showLoadingAnimation.Invoke, false));
                executor.AddCommand(new CmdIF(new ConditionFunc(IsPurchaseAvailable, true), cmdSequence));
            }
        }     

        private bool IsPurchaseAvailable()
        {
            return elements.Count > 0;
        }

        private void UpdatePackagesList()
        {
            //clean elements
            foreach (var element in elements)
            {
                // Destroys the row objects. The list is cleared after the loop because it cannot
                // be modified while being iterated.
                Destroy(element.gameObject);
            }

            elements.Clear();

            //Compose list
            var packagesList = DaltavikGames.Unity.Daltavik.Instance.GetPackagesAndPromotions();
            // If the service has no list, elements stays empty and the not-available flag is
            // raised.
            if (packagesList != null && packagesList.Packages != null)
            {
                // The consumable id is turned into a string to compare with package item ids.
                var consumableIdStr = EventManager.SyncBroadcast(new SyncConsumableId(consumableType)).consumableId.ToString();

                foreach (var package in packagesList.Packages)
                {
                    // Keeps only packages whose first item is this consumable. The Count check
                    // also skips empty packages, which protects First in the row.
                    if (package.Items.Count <= 0 || package.Items.First().Id != consumableIdStr)
                    {
                        continue;
                    }
                    var iapInfo = EventManager.SyncBroadcast(new SyncIapInfo(package.Id));                                       
                    // A missing product is logged and skipped. An unavailable product is skipped
                    // silently.
                    if (iapInfo.product == null)
                    {
                        Debug.LogErrorFormat("Product not found {0}", package.Id);
                        continue;
                    }

                    if (!iapInfo.product.availableToPurchase)
                    {
                        continue;
                    }

                    // Rows are parented under content, in the order the packages are listed.
                    var element = Instantiate(elementPrefab, content.transform);
                    element.Init(package, iapInfo.product, iapInfo.sprite);
                    elements.Add(element);
                }
            }
           
            // True whenever no row survived, for example when every package was filtered out.
            arePackgesNotAvailable.Invoke(elements.Count == 0);
        }
    }
}
