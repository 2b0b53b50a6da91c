/*
 * A BepInEx plugin for Risk of Rain 2 that, during a run, turns off the highlight outline on
 * chests and multi-shops that another mod reports as used by local players. Update is throttled on
 * unscaled time: chests are checked every half second and shops every two seconds, but only while
 * a run and stage exist. On the first such tick it looks up the other mod's types and members by
 * reflection and caches them in fields. Each check calls those members and switches off any
 * still-active Highlight whose object reports true. Exceptions are caught, and only the first is
 * logged.
 */
using System;
using System.Collections;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

namespace QoLChestsShareItemsCompat
{
    [BepInPlugin("local.qolchests.shareitems.compat", "QoLChestsShareItemsCompat", "1.0.1")]
    [BepInDependency("Faust.QoLChests", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.shareitemswithmorefun", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        private const BindingFlags InstancePublic = BindingFlags.Public | BindingFlags.Instance;
        private const BindingFlags StaticPublic = BindingFlags.Public | BindingFlags.Static;
        /// <summary>
        /// Both intervals are seconds of Time.unscaledTime, so changes to the game's time scale do
        /// not stretch them.
        /// </summary>
        private const float ChestCheckInterval = 0.5f;
        private const float ShopCheckInterval = 2f;

        private Type managedChestType;
        private FieldInfo managedInstances;
        private MethodInfo localOpened;
        private Type multiShopType;
        private MethodInfo localShopClosed;
        /// <summary>
        /// This is set before resolving, so the lookup is never retried, even when it finds
        /// nothing.
        /// </summary>
        private bool resolved;
        private bool warningEmitted;
        private float nextChestCheck;
        private float nextShopCheck;

        private void Awake()
        {
            Logger.LogInfo("Highlight-only bridge initialized (idle outside runs).");
        }

        private void Update()
        {
            if (Run.instance == null || Stage.instance == null)
            {
                return;
            }

            var now = Time.unscaledTime;
            if (now < nextChestCheck)
            {
                return;
            }
            nextChestCheck = now + ChestCheckInterval;

            if (!resolved)
            {
                resolved = true;
                ResolveShareItemsTypes();
            }

            try
            {
                DisableLocallyUsedInteractables();
                // The shop check sits inside the chest throttle. Its real period is therefore
                // rounded up to chest ticks; for example, 2 s becomes the fifth half-second tick.
                if (now >= nextShopCheck)
                {
                    nextShopCheck = now + ShopCheckInterval;
                    DisableLocallyFinishedShopRoots();
                }
            }
            catch (Exception exception)
            {
                if (!warningEmitted)
                {
                    warningEmitted = true;
                    Logger.LogWarning("Compatibility check skipped: " + exception);
                }
            }
        }

        private void ResolveShareItemsTypes()
        {
            managedChestType = Type.GetType("ShareItemsWithMoreFun.ManagedChest, ShareItemsWithMoreFun", false);
            if (managedChestType != null)
            {
                managedInstances = managedChestType.GetField("Instances", StaticPublic);
                localOpened = managedChestType.GetMethod("OpenedByAnyLocalPlayer", InstancePublic);
            }

            var shopHooksType = Type.GetType("ShareItemsWithMoreFun.MultiShopHooks, ShareItemsWithMoreFun", false);
            if (shopHooksType != null)
            {
                localShopClosed = shopHooksType.GetMethod("ClosedForAllLocalPlayers", StaticPublic);
                if (localShopClosed != null)
                {
                    var parameters = localShopClosed.GetParameters();
                    if (parameters.Length == 1)
                    {
                        // The shop type is taken from the single parameter of
                        // ClosedForAllLocalPlayers. If that method has any other number of
                        // parameters, multiShopType stays null and shop checks are skipped.
                        multiShopType = parameters[0].ParameterType;
                    }
                }
            }

            // Only the chest members decide this warning. Shop members resolved above still enable
            // shop checks on their own.
            if (managedInstances == null || localOpened == null)
            {
                Logger.LogWarning("ShareItemsWithMoreFun local chest API not found. No highlights will be changed.");
                return;
            }

            Logger.LogInfo("ShareItemsWithMoreFun local chest state detected; bridge active in stages.");
        }

        private void DisableLocallyUsedInteractables()
        {
            if (managedInstances == null || localOpened == null)
            {
                return;
            }

            // Instances is read on every tick, so chests added or removed by the other mod are
            // picked up without re-resolving.
            var instances = managedInstances.GetValue(null) as IEnumerable;
            if (instances == null)
            {
                return;
            }

            foreach (var instance in instances)
            {
                var component = instance as Component;
                // Unity's bool conversion also treats destroyed objects as false, so stale entries
                // in the list are skipped.
                if (!component)
                {
                    continue;
                }

                var highlight = component.GetComponent<Highlight>();
                // Objects with no highlight, or one already fully off, are skipped before the
                // reflective call.
                if (!highlight || (!highlight.enabled && !highlight.isOn))
                {
                    continue;
                }

                var opened = localOpened.Invoke(component, null);
                // Only a boxed true turns the highlight off. Null or non-bool results leave it
                // unchanged.
                if (opened is bool && (bool)opened)
                {
                    TurnOffHighlight(highlight);
                }
            }
        }

        private void DisableLocallyFinishedShopRoots()
        {
            if (multiShopType == null || localShopClosed == null)
            {
                return;
            }

            // FindObjectsOfType scans the loaded scene on every call, which is heavier than
            // reading the chest list.
            foreach (UnityEngine.Object item in FindObjectsOfType(multiShopType))
            {
                var component = item as Component;
                if (!component)
                {
                    continue;
                }

                var highlight = component.GetComponent<Highlight>();
                if (!highlight || (!highlight.enabled && !highlight.isOn))
                {
                    continue;
                }

                var closed = localShopClosed.Invoke(null, new object[] { component });
                if (closed is bool && (bool)closed)
                {
                    TurnOffHighlight(highlight);
                }
            }
        }

        private static void TurnOffHighlight(Highlight highlight)
        {
            // Both flags are cleared, which matches the skip test in the loops, so this object is
            // passed over on later ticks.
            highlight.isOn = false;
            highlight.enabled = false;
        }
    }
}
