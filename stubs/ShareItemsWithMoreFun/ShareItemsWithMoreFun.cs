// Stand-in for the ShareItemsWithMoreFun mod: which local players opened each chest and closed
// each multishop, and how many local players there are.
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace ShareItemsWithMoreFun
{
    public class ManagedChest : MonoBehaviour
    {
        // Every chest made is listed; a destroyed one stays listed.
        public static readonly List<ManagedChest> Instances = new List<ManagedChest>();

        private readonly HashSet<int> openedBy = new HashSet<int>();

        private void Awake()
        {
            Instances.Add(this);
        }

        public void Open(int localPlayer)
        {
            openedBy.Add(localPlayer);
        }

        public bool OpenedByAnyLocalPlayer()
        {
            return openedBy.Count > 0;
        }
    }

    public static class MultiShopHooks
    {
        public static int LocalPlayers = 1;

        private static readonly Dictionary<MultiShopController, HashSet<int>> closedBy = new Dictionary<MultiShopController, HashSet<int>>();

        public static void Close(MultiShopController shop, int localPlayer)
        {
            if (!closedBy.TryGetValue(shop, out var players))
            {
                closedBy[shop] = players = new HashSet<int>();
            }
            players.Add(localPlayer);
        }

        public static bool ClosedForAllLocalPlayers(MultiShopController shop)
        {
            return closedBy.TryGetValue(shop, out var players) && Enumerable.Range(0, LocalPlayers).All(players.Contains);
        }
    }
}
