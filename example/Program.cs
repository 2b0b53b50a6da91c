// The start: does the loader's and the engine's part for the plugin, and no more.
using System;
using System.Collections.Generic;
using QoLChestsShareItemsCompat;
using RoR2;
using ShareItemsWithMoreFun;
using UnityEngine;

// The Plugin component is added to this host object, and the stub calls a component's Awake as
// soon as it is added; each later frame sends Update to this object alone.
var host = new GameObject();
host.AddComponent<Plugin>();

var highlights = new List<(string Name, Highlight Highlight)>();
foreach (var arg in args)
{
    var item = new GameObject();
    var highlight = item.AddComponent<Highlight>();
    // Lit as QoLChests leaves an unopened chest or an open shop.
    highlight.isOn = true;
    switch (arg)
    {
        case "chest":
            item.AddComponent<ManagedChest>();
            break;
        case "chest:opened":
            item.AddComponent<ManagedChest>().Open(0);
            break;
        case "chest:destroyed":
            var chest = item.AddComponent<ManagedChest>();
            chest.Open(0);
            // Destroying only the ManagedChest leaves it in ManagedChest.Instances, but its bool
            // test now gives false; its Highlight stays on the same object.
            UnityEngine.Object.Destroy(chest);
            break;
        case "shop":
            item.AddComponent<MultiShopController>();
            break;
        case "shop:closed":
            // MultiShopHooks.LocalPlayers is 1, so a shop closed by player 0 counts as closed for
            // all local players.
            MultiShopHooks.Close(item.AddComponent<MultiShopController>(), 0);
            break;
        default:
            Console.Error.WriteLine("Unknown object '" + arg + "': use chest, chest:opened, chest:destroyed, shop or shop:closed.");
            // An unknown name ends the run with exit code 1 before any frame runs.
            return 1;
    }
    highlights.Add((arg, highlight));
}

// Frames 0 to 9 set the clock from 0.0 to 0.9 s while neither Run.instance nor Stage.instance is
// set.
RunFrames(0, 10);
Print("No run:");
// Awake on these components sets Run.instance and Stage.instance.
new GameObject().AddComponent<Run>();
new GameObject().AddComponent<Stage>();
// The frame numbers carry on from 10, so the clock keeps rising (1.0 to 3.9 s) and never goes
// back.
RunFrames(10, 40);
Print("In a stage:");
return 0;

// One frame each 0.1 s of unscaled time.
void RunFrames(int from, int to)
{
    for (var frame = from; frame < to; frame++)
    {
        Time.unscaledTime = frame * 0.1f;
        host.SendMessage("Update");
    }
}

void Print(string heading)
{
    Console.WriteLine(heading);
    foreach (var (name, highlight) in highlights)
    {
        Console.WriteLine("  " + name + ": " + (highlight.isOn ? "on" : "off"));
    }
}
